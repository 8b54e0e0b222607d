using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one-time panel that introduces the new lesson films before the first guitar lesson. The
/// loading screen waits while it exists; its close button destroys it.
/// </summary>
public class NewMoviePanel : MiraElement
{
    /// <summary>
    /// A new, unparented copy of the panel.
    /// </summary>
    public static GameObject getClone()
    {
        return Instantiate(Resources.Load<GameObject>("Prefabs/UI/NewMoviePanel"));
    }

    private void Start()
    {
        TransformHelper.FindChild<Button>(transform, "_CloseButton").onClick.AddListener(() => Destroy(gameObject));
    }
}
