/*
 * Takes the four controllers from the map object given to Init and initializes them. Panels can
 * then switch the move, touch and scale controls on or off together. The unlock controller
 * receives this manager and is left out of Enable and Disable.
 */
using UnityEngine;

public class StudyMapManager : MonoBehaviour
{
    [HideInInspector]
    public MapMoveController mapMoveController;
    [HideInInspector]
    public MapTouchController mapTouchController;
    [HideInInspector]
    public MapScaleController mapScaleController;
    [HideInInspector]
    public StudyCourseUnlockController unlockController;

    /// <summary>
    /// Must run before EnableMapControl or DisableMapControl, whose fields stay null until then.
    /// </summary>
    public void Init(GameObject map)
    {
        mapScaleController = map.GetComponent<MapScaleController>();
        mapMoveController = map.GetComponent<MapMoveController>();
        mapTouchController = map.GetComponent<MapTouchController>();
        unlockController = map.GetComponent<StudyCourseUnlockController>();

        mapScaleController.Init();
        mapMoveController.Init();
        mapTouchController.Init();
        unlockController.Init(this);
    }

    public void EnableMapControl()
    {
        mapMoveController.enabled = true;
        mapTouchController.enabled = true;
        mapScaleController.enabled = true;
    }

    public void DisableMapControl()
    {
        mapMoveController.enabled = false;
        mapTouchController.enabled = false;
        mapScaleController.enabled = false;
    }
}
