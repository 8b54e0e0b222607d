/*
 * Holds a reference to the play map panel and forwards Init to it.
 */
using UnityEngine;

public class PlayMapManager : MonoBehaviour
{
    public PlayMapPanel panel;

    public void Init()
    {
        panel.Init();
    }

    #region 功能开关
    public void EnableMapControl()
    {
    }

    public void DisableMapControl()
    {
    }
    #endregion
}
