/*
 * Base for UI widgets: Awake caches the RectTransform, resets scale and position for dynamic
 * instances, and then calls Init, so subclasses can rely on rtf there.
 */
using UnityEngine;

public abstract class WidgetViewBase : MiraElement
{
    protected RectTransform rtf;
    public bool isDynamic;



    protected virtual void Awake()
    {
        rtf = GetComponent<RectTransform>();
        if (isDynamic)
        {
            rtf.localScale = Vector3.one;
            rtf.anchoredPosition = Vector3.zero;
        }
        Init();
    }

    protected abstract void Init();
    public abstract void Show();
    public abstract void Hide();
    public abstract void UpdateView();
}
