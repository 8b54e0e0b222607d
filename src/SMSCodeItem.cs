/*
 * Counts down from 60 each time the object is enabled and refreshes its Text once a second. After
 * 60 seconds it shows GetSMSCodeButton again and hides itself, and disabling it cancels the
 * pending calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SMSCodeItem : MonoBehaviour {

	private Text text;
	private int count;
    public GameObject GetSMSCodeButton;

    private void OnEnable()
    {
        if(text == null)
        {
            text = this.GetComponent<Text>();
        }
        count = 60;
        InvokeRepeating("UpdateText", 0, 1);
        Invoke("DisableThisGameObject", 60);
    }

    private void OnDisable()
    {
        CancelInvoke();
    }
    private void UpdateText()
    {
        text.text = count + "秒后重新获取";
        count--;
    }

    private void DisableThisGameObject()
    {
        GetSMSCodeButton.SetActive(true);
        this.gameObject.SetActive(false);
    }


}
