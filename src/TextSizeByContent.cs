/*
 * Resizes a text's background to follow the text's laid-out width: after new text is set it waits
 * for layout, then widens or narrows the background by how far the text width differs from a
 * reference width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class TextSizeByContent : MonoBehaviour
{
    public RectTransform textBgRTF;
    public RectTransform textRTF;
    [HideInInspector]
    public Text thisText;
    public float originWidth = 231;
    private Vector2 bgOriginSize;

    private void Awake()
    {
        thisText = this.GetComponent<Text>();
        bgOriginSize = textBgRTF.sizeDelta;
    }

    public void SetText(string text)
    {
        if (!this.gameObject.activeInHierarchy) return;
        StartCoroutine("OnSetText", text);
    }

    private IEnumerator OnSetText(string text)
    {
        thisText.text = text;
        yield return null;
        while (textRTF.rect.width==0)
        {
            yield return null;
        }
        // Example: background 300 wide, originWidth 231 and text 281 wide give 300 + 50 = 350; the
        // height keeps its stored value.
        textBgRTF.sizeDelta = new Vector2(bgOriginSize.x + (textRTF.rect.width - originWidth), bgOriginSize.y);
    }

    public void SetOriginSize(float x,float y)
    {
        // A negative x keeps the stored width; otherwise a negative y keeps the stored height.
        if (x < 0)
        {
            bgOriginSize = new Vector2(bgOriginSize.x, y);
        }
        else if (y < 0)
        {
            bgOriginSize = new Vector2(x, bgOriginSize.y);
        }
        else
        {
            bgOriginSize = new Vector2(x, y);
        }
    }

    void OnDestroy()
    {
        StopCoroutine("OnSetText");
    }
}
