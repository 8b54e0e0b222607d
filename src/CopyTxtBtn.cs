/*
 * Copies a preset string to the clipboard when the Button on this GameObject is clicked, then sets
 * the label to a confirmation string; the values come from the inspector or from either init
 * overload.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 适用于 Text 按钮 ,点击后 Text.text 变为copiedTxt ,并复制对应的txt2Copy
/// </summary>
public class CopyTxtBtn : MonoBehaviour
{
    public string txt2Copy;
    public Text Label;

    public string copiedTxt;

    public void init(string txt2Copy, string copiedTxt)
    {
        this.txt2Copy = txt2Copy;
        this.copiedTxt = copiedTxt;
    }
    public void init(string txt2Copy, Text text, string copiedTxt)
    {
        this.txt2Copy = txt2Copy;
        this.copiedTxt = copiedTxt;
        this.Label = text;
    }
    void Awake()
    {
        // Needs a Button on the same GameObject; the click is wired in Awake, so init can run any
        // time before the first click.
        var btn = gameObject.GetComponent<Button>(); 
        btn.onClick.AddListener(onClick);
    }

    void onClick()
    {
        PlatformCommunication.getInstance().copy2ClipBoard(txt2Copy);
        Label.text = copiedTxt;
    }
}
