using UnityEngine;

/// <summary>
/// Base of every panel that CanvasManager stacks. CanvasManager sets panelTag and calls OnOpen after
/// a push, OnFrozen when another panel is pushed on top, OnResume when that one is popped, and
/// OnClose before destroying it. A frozen panel stays visible but takes no touches.
/// </summary>
public class Panel : MiraElement
{
    [HideInInspector]
    public MiraPanel panelTag;

    public virtual void Start()
    {
    }

    public virtual void OnOpen()
    {
    }

    public virtual void OnClose()
    {
    }

    public virtual void OnFrozen()
    {
        SetTouchable(false);
    }

    public virtual void OnResume()
    {
        SetTouchable(true);
    }

    /// <summary>
    /// Closes this panel when it is the top one.
    /// </summary>
    public void PopMe()
    {
        app.canvasManager.PopPanel(panelTag);
    }

    private void SetTouchable(bool touchable)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = gameObject.AddComponent<CanvasGroup>();
        }
        group.blocksRaycasts = touchable;
    }
}
