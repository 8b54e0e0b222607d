using UnityEngine;

/// <summary>
/// The map's pick-coin button, hidden while another panel covers the map.
/// </summary>
public class PickCoinButton : MonoBehaviour
{
    public void ActiveSelf()
    {
        gameObject.SetActive(true);
    }

    public void DisableSelf()
    {
        gameObject.SetActive(false);
    }
}
