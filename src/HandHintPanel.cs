/*
 * Shows a hint overlay on a practice screen, pausing its audio while open and resuming it on
 * Close. Open activates one hint by child index and fades a dimming background in over 0.2 seconds
 * with DOTween. In guide mode the background is not clickable and the click prompt is hidden, so
 * something else must call Close.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HandHintPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject clickText;
    [SerializeField]
    private Button button;
    private PracticeManager practiceManager;
    private float animDuration = 0.2f;

    /// <summary>
    /// The values serve as child indices in Open, so the prefab's child order must match them:
    /// HandColor is child 0 and UArpeggio is child 7.
    /// </summary>
    public enum DirectionType
    {
        HandColor = 0,
        EM_E_AM_A = 1,
        Strum = 2,
        Arpeggiando = 3,
        Arpeggio = 4,
        
        UHandColor = 5,
        UEM_E_AM_A = 6,
        UArpeggio = 7,
    }

    public static GameObject getClone()
    {
        var cloned = Instantiate(MiraResLoader.LoadOneObject_Base("Prefabs/UI/PopUpPanels/HandHintPanel")) as GameObject;
        return cloned;
    }

    public void Open(bool isGuide, DirectionType hintType, PracticeManager p)
    {
        practiceManager = p;
        practiceManager.PauseAudio();

        var rt = GetComponent<RectTransform>();
        rt.SetParent(p.transform);
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = Vector2.zero;
        rt.localScale = Vector3.one;
        transform.GetChild((int)hintType).gameObject.SetActive(true);

        clickText.SetActive(!isGuide);
        button.image.color = Color.clear;
        button.image.DOColor(new Color(32 / 255f, 45 / 255f, 90 / 255f, 0.8f), animDuration);
        button.interactable = !isGuide;
        button.onClick.AddListener(Close);
    }

    public void Close()
    {
        if(practiceManager != null)
        {
            practiceManager.PlayAudio();
        }
        Destroy(gameObject);
    }
}
