/*
 * Provides a single shared modal dialog. MessageBox lazily creates one MessageBoxPanel from a
 * cached prefab and returns it for chained setup, as in Show().Set(...).SetRightButtonAction(...).
 * The panel attaches itself to the Canvas-tagged object, plays an open sound, can scale in, and
 * shows one or two buttons colored by a Style. Clicking either button clears MessageBox's Panel
 * reference, runs that button's action and destroys the panel, so the next Show builds a fresh
 * one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MessageBox
{
    /// <summary>
    /// Created on the first read of Instance; this is a plain object, not a component.
    /// </summary>
    static MessageBox _instance;
    GameObject prefab;

    public static MessageBox Instance
    {
        get
        {
            if (_instance == null)
                _instance = new MessageBox();
            return _instance;
        }
    }

    public MessageBoxPanel Panel
    {
        get;
        set;
    }

    public bool IsShow
    {
        get
        {
            // Button clicks set Panel back to null, which makes this false again.
            return Panel != null;
        }
    }

    public MessageBoxPanel Show(bool doAnim=true)
    {
        if(prefab == null)
        {
            prefab = MiraResLoader.LoadOneObject_Base("Prefabs/UI/PopUpPanels/MessageBox") as GameObject;
        }
        // An open panel is reused, so a second Show replays the sound and animation on the same
        // panel and does not stack another one.
        if (Panel == null)
        {
            Panel = GameObject.Instantiate(prefab).GetComponent<MessageBoxPanel>();
        }
        return Panel.Show(doAnim);
    }

    public void Hide()
    {
        GameObject.Destroy(Panel.gameObject);
    }
}

public class MessageBoxPanel : MiraElement
{
    Transform canvasTrans;
    RectTransform mainRect;
    Text message;
    Button[] buttons;
    public AudioClip openClip;
    float animDuration = 0.35f;
    UnityAction leftButtonAction = null;
    UnityAction rightButtonAction = null;
    public enum Style
    {
        Yellow,
        Blue
    }
    /// <summary>
    /// Each array has one entry per Style, indexed by its value: 0 for Yellow and 1 for Blue.
    /// </summary>
    Color[] bgBackColors;
    Color[] bgFrontColors;
    Color[] buttonColors;
    Color[] messageColors;

    void Awake()
    {
        // Needs an object tagged Canvas in the scene; the panel is reparented to it and reset to
        // unit scale, zero anchored position and zero size delta.
        canvasTrans = GameObject.FindGameObjectWithTag("Canvas").transform;
        this.transform.SetParent(canvasTrans);
        RectTransform rt = this.transform as RectTransform;
        rt.localScale = Vector3.one;
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = Vector2.zero;

        mainRect = this.transform.Find("_MainRect") as RectTransform;
        message = mainRect.Find("_Message").GetComponent<Text>();

        buttons = new Button[2];
        buttons[0] = mainRect.Find("_Button0").GetComponent<Button>();
        buttons[1] = mainRect.Find("_Button1").GetComponent<Button>();
        buttons[0].onClick.AddListener(OnLeftButtonClick);
        buttons[1].onClick.AddListener(OnRightButtonClick);


        bgBackColors = new Color[2];
        bgBackColors[0] = Color.white;
        bgBackColors[1] = new Color(243 / 255f, 198 / 255f, 65 / 255f);
        
        bgFrontColors = new Color[2];
        bgFrontColors[0] = new Color(243 / 255f, 198 / 255f, 65 / 255f);
        bgFrontColors[1] = new Color(30 / 255f, 36 / 255f, 82 / 255f);

        buttonColors = new Color[2];
        buttonColors[0] = new Color(223 / 255f, 80 / 255f, 77 / 255f);
        buttonColors[1] = new Color(243 / 255f, 198 / 255f, 65 / 255f);

        messageColors = new Color[2];
        messageColors[0] = new Color(30 / 255f, 36 / 255f, 82 / 255f);
        messageColors[1] = new Color(229 / 255f, 229 / 255f, 229 / 255f);
    }

    public MessageBoxPanel Show(bool doAnim)
    {
        app.audioManager.PlaySFX(openClip);
        if (doAnim)
        {
            // The main rect starts at zero scale and grows to full size over animDuration, 0.35
            // seconds.
            mainRect.localScale = Vector3.zero;
            mainRect.DOScale(Vector3.one, animDuration);
        }
        return this;
    }

    public MessageBoxPanel Set(string message, string rightButtonText,Style style = Style.Blue)
    {
        this.message.text = message;

        // The one-button form hides the left button, so only the right button and
        // rightButtonAction stay reachable.
        buttons[0].gameObject.SetActive(false);

        buttons[1].GetComponentInChildren<Text>().text = rightButtonText;
        this.message.color = messageColors[(int)style];
        mainRect.Find("_Bg/_FrontImage").GetComponent<Image>().color = bgFrontColors[(int)style];
        mainRect.Find("_Bg/_BackImage").GetComponent<Image>().color = bgBackColors[(int)style];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.Find("_FrontImage").GetComponent<Image>().color = buttonColors[(int)style];
        }
        return this;
    }

    /// <summary>
    /// Shows both labels and re-enables the left button if a one-button Set hid it.
    /// </summary>
    public MessageBoxPanel Set(string message, string leftButtonText,string rightButtonText, Style style = Style.Blue)
    {
        this.message.text = message;
        buttons[0].gameObject.SetActive(true);
        buttons[0].GetComponentInChildren<Text>().text = leftButtonText;
        buttons[1].GetComponentInChildren<Text>().text = rightButtonText;
        this.message.color = messageColors[(int)style];
        mainRect.Find("_Bg/_FrontImage").GetComponent<Image>().color = bgFrontColors[(int)style];
        mainRect.Find("_Bg/_BackImage").GetComponent<Image>().color = bgBackColors[(int)style];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.Find("_FrontImage").GetComponent<Image>().color = buttonColors[(int)style];
        }
        return this;
    }

    public MessageBoxPanel SetLeftButtonAction(UnityAction action)
    {
        // An action stays on the panel until the panel is destroyed, so a reused panel keeps an
        // earlier caller's action unless it is replaced.
        leftButtonAction = action;
        return this;
    }

    public MessageBoxPanel SetRightButtonAction(UnityAction action)
    {
        rightButtonAction = action;
        return this;
    }

    void OnLeftButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        // The reference is cleared before the action runs, so an action that calls
        // MessageBox.Instance.Show gets a new panel and not this one, which is destroyed next.
        MessageBox.Instance.Panel = null;
        if (leftButtonAction != null)
            leftButtonAction();
        GameObject.Destroy(gameObject);
    }

    void OnRightButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        MessageBox.Instance.Panel = null;
        if (rightButtonAction != null)
            rightButtonAction();
        GameObject.Destroy(gameObject);
    }
}
