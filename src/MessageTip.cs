/*
 * A popup that shows the message left in canvasManager's param and plays its animation and sound.
 * After showClickTextTime it reveals a second line; a click after that time, while this panel is
 * on top, pops it. Unlike MessageBanner it does not clear the param after reading it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


/// <summary>
/// 消息提示窗口
/// 关联CanvasManager的setParam/getParam
/// </summary>
public class MessageTip : Panel
{
	#region Members

	public Animation anim;
	public Text text;
	public Text clickText;
	private float timer;
    private float showClickTextTime = 2f;//隔时间出现第二句词
    private bool isUpdate = true;

    #endregion

    public override void OnClose()
	{

	}


	/* 
	 * 消息托管机制
	 * 调用PushPanel方法前，先用CanvasManager的setParam托管消息
	 * 该方法会调用 OnOpen()，可以在OnOpen()方法中，从getParam()获取消息
	*/
    public override void OnOpen()
	{
        clickText.gameObject.SetActive(false);
		text.text = app.canvasManager.getParam();

		anim.Play();
        GetComponent<AudioSource>().Play();
    }

	void Update()
	{
        if (isUpdate)
        {
            timer += Time.deltaTime;
            // For example, with showClickTextTime at 2, the second line appears on the first frame
            // after 2 s.
            if (timer > showClickTextTime && !clickText.gameObject.activeSelf)//这个界面出现。隔时间点击出现第二句词
            {
                clickText.gameObject.SetActive(true);
            }

            // The CheckTopPanel(panelTag) test keeps a click meant for a panel above this one from
            // closing it.
            if (timer > showClickTextTime && Input.GetMouseButtonDown(0) && app.canvasManager.CheckTopPanel(panelTag))//鼠标点击该界面拿掉
            {
                // Cleared so PopMe is requested only once.
                isUpdate = false;
                PopMe();
            }
        }
	}
}
