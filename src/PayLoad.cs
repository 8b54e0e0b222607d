/*
 * Overlay that shows payment progress and then a result. Awake finds the Paying and Payed
 * children, ShowPayHint updates the text of one of them, and a finished payment hides the overlay
 * after one second.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PayLoad : MonoBehaviour
{
    private Transform payingTf;
    private Transform payedTF;

    private Text hintText;
    private Text resultText;

    void Awake()
    {
        payingTf = TransformHelper.FindChild<Transform>(transform, "Paying");
        hintText = payingTf.GetChild(0).GetComponent<Text>();
        payedTF = TransformHelper.FindChild<Transform>(transform, "Payed");
        resultText = payedTF.GetChild(0).GetComponent<Text>();
    }

    public void ShowPayHint(string hintStr,bool payingIsEnd)
    {
        // Each call activates the overlay. While paying, "..." is appended, so "Paying" shows as
        // "Paying...".
        gameObject.SetActive(true);
        if (!payingIsEnd)
        {
            hintText.text = hintStr + "...";
        }
        else
        {
            
            resultText.text = hintStr;
            payedTF.gameObject.SetActive(true);
            payingTf.gameObject.SetActive(false);

            // Invoked by name; HidePayHint makes Paying the visible child again, so the next call
            // starts in the progress view.
            Invoke("HidePayHint", 1);
        }
    }

    public void HidePayHint()
    {
        payedTF.gameObject.SetActive(false);
        payingTf.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
