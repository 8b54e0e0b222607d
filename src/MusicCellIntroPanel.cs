/*
 * Instantiates an intro popup from its prefab, attaches this component, and makes its _CloseButton
 * destroy the whole popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicCellIntroPanel : MonoBehaviour
{
    #region 工厂方法
    public static GameObject getClone()
    {
        GameObject clone = Instantiate(MiraResLoader.LoadOneObject_Base("Prefabs/UI/PopUpPanels/MusicCellIntroPanel")) as GameObject;
        clone.AddComponent<MusicCellIntroPanel>();
        return clone;
    }
    #endregion

    void Awake()
    { 
        transform.Find("_CloseButton").GetComponent<Button>().onClick.AddListener(() => { Destroy(gameObject); });
    }
}
