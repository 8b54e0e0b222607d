/*
 * Panel lifecycle for the tuner: OnOpen sends a start log and stores the log id the server
 * returns, OnClose sends an end log under that id with a flag saying whether every string was
 * matched, and the back button returns to the previous panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TunerPanel : Panel
{
    public string logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
    public override void OnOpen()
    {
        //443发送开始调弦

        Http_log_tunerPageDuration httpData = new Http_log_tunerPageDuration();
        httpData.userId = app.userManager.me.id;
        httpData.logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        httpData.flag = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        // OnGetTunerLogId replaces logId with the server's id when the reply arrives.
        httpData.SetRecieveHandle(OnGetTunerLogId);
        app.server.TransferData< Http_log_tunerPageDuration, Json_log_tunerPageDuration > (httpData);
        Debug.Log("发送开始调弦log");
        // The first-use guide is shown when CheckNavigation returns true for tuner1.
        bool showGuide = app.userManager.me.CheckNavigation("tuner1");
        if(showGuide){
			app.guideManager.guideItem.TunerPanelGuide1();
		}
    }

    public override void OnClose()
    {
        //443发送结束调弦
        if(!string.IsNullOrEmpty(logId))
        {
            bool[] isMatchArray = GetComponent<TunerManager>().logMatchPitch;
            // The flag stays "true" only if all entries of TunerManager.logMatchPitch are set; one
            // unmatched string gives "false".
            string isMatch = "true";
            for (int j = 0; j < isMatchArray.Length; j++)
            {
                if (!isMatchArray[j])
                {
                    isMatch = "false";
                    break;
                }
            }
            Http_log_tunerPageDuration httpData = new Http_log_tunerPageDuration();
            httpData.userId = app.userManager.me.id;
            httpData.logId = logId;
            httpData.flag = isMatch;
            app.server.TransferData< Http_log_tunerPageDuration, Json_log_tunerPageDuration > (httpData);

            Debug.Log("发送结束调弦log");
        }
    }

    public void OnBackButtonClick()
    {
        app.canvasManager.SwitchToLastSwitchedPanel();
    }

    public void OnGetTunerLogId(Json_log_tunerPageDuration data)
    {
        this.logId = data.logId;
    }
}
