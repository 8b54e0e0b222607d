/*
 * Counts a timer down in hours, minutes and seconds. At zero it hides itself and clears the
 * gift-bag panel's isShowDaoJiShi flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Classroom.PanelModule;


public class DaoJiShi : MonoBehaviour
{

    public Text shi;
    public Text fen;
    public Text miao;
    public CanvasGroup canvasGroup;

    private float time;
    private GiftBagPanel giftBagPanel;

    public void SetStart(int time)
    {
        this.time = time;
        Show(time);
    }

    private void Update()
    {
        if (time <= 0)
        {
            return;
        }
        time -= Time.deltaTime;
        Show(time);
    }

    private void Show(float time)
    {
        if (giftBagPanel == null)
        {
            // The GiftBagPanel must sit exactly five parents up.
            giftBagPanel = transform.parent.parent.parent.parent.parent.GetComponent<GiftBagPanel>();
        }

        var sec = Mathf.FloorToInt(time);

        if (sec < 0)
        {
            sec = 0;
        }

        // 3725 s gives 01:02:05. Hours do not wrap, so 100 h prints 100.
        var s = sec % 60;
        var f = (sec / 60) % 60;
        var h = (sec / 60 / 60);

        shi.text = h.ToString("00");
        fen.text = f.ToString("00");
        miao.text = s.ToString("00");
        if (time <= 0)
        {
            canvasGroup.alpha = 0;
            giftBagPanel.isShowDaoJiShi = false;
        }
    }
}
