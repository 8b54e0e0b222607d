using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mail and announcements (邮件). Lists the unread mail loaded at sign-in and by the menus
/// (MiraUser.allUnreadAnnouncements). Opening one shows it; a mail without a reward is marked read at
/// once, and a mail with one is marked read when its coins are received. The menus' mail dot follows
/// isRead, so it goes out when the last unread mail is read.
/// </summary>
public class AnnouncementPanel : Panel
{
    private RectTransform mailListRTF;
    private GameObject mailItemGO;
    private GameObject noMailGO;
    private GameObject detailGO;
    private Text titleText;
    private Text payloadText;
    private Text rewardText;
    private Button receiveButton;
    private int currentIndex = -1;

    private void Awake()
    {
        mailListRTF = TransformHelper.FindChild<RectTransform>(transform, "MailList");
        // The template that each mail's entry is cloned from.
        mailItemGO = mailListRTF.Find("MailItem").gameObject;
        mailItemGO.SetActive(false);
        noMailGO = transform.Find("NoMail").gameObject;
        Transform detailTf = transform.Find("Detail");
        detailGO = detailTf.gameObject;
        titleText = detailTf.Find("TitleText").GetComponent<Text>();
        payloadText = detailTf.Find("PayloadText").GetComponent<Text>();
        rewardText = detailTf.Find("RewardText").GetComponent<Text>();
        receiveButton = detailTf.Find("ReceiveButton").GetComponent<Button>();
        receiveButton.onClick.AddListener(OnClickReceive);
        detailGO.SetActive(false);
    }

    public override void OnOpen()
    {
        Http_log_enterAnnouncementPage http = new Http_log_enterAnnouncementPage();
        http.userId = app.userManager.me.id;
        ServerInterface.Instance.TransferData<Http_log_enterAnnouncementPage, Json_log_enterAnnouncementPage>(http);
        ShowMails();
    }

    private void ShowMails()
    {
        Announcement[] announcements = app.userManager.me.allUnreadAnnouncements.announcements;
        noMailGO.SetActive(announcements.Length == 0);
        for (int i = 0; i < announcements.Length; i++)
        {
            GameObject item = Instantiate(mailItemGO, mailListRTF);
            item.name = "Mail" + i;
            item.SetActive(true);
            item.transform.Find("TitleText").GetComponent<Text>().text = announcements[i].title;
            item.transform.Find("UnreadDot").gameObject.SetActive(!announcements[i].isRead);
            int index = i;
            item.GetComponent<Button>().onClick.AddListener(() => OnClickMail(index));
        }
    }

    private void OnClickMail(int index)
    {
        app.audioManager.PlaySFXOnClickFunItem();
        currentIndex = index;
        // Changed through the array element: Announcement is a struct.
        Announcement[] announcements = app.userManager.me.allUnreadAnnouncements.announcements;
        detailGO.SetActive(true);
        titleText.text = announcements[index].title;
        payloadText.text = announcements[index].payload;
        rewardText.text = "";
        bool hasReward = HasReward(announcements[index]);
        receiveButton.gameObject.SetActive(hasReward && !announcements[index].isRead);
        if (!hasReward && !announcements[index].isRead)
        {
            Http_readOneMail http = new Http_readOneMail();
            http.userId = app.userManager.me.id;
            http.mailId = announcements[index]._id;
            ServerInterface.Instance.TransferData<Http_readOneMail, Json_readOneMail>(http);
            MarkRead(index);
        }
    }

    private bool HasReward(Announcement announcement)
    {
        return !string.IsNullOrEmpty(announcement.rewardType) && announcement.rewardType != "none";
    }

    private void OnClickReceive()
    {
        // Hidden at once, so the reward can't be asked for twice.
        receiveButton.gameObject.SetActive(false);
        Http_ReceiveCoinInAnnouncement http = new Http_ReceiveCoinInAnnouncement();
        http.userId = app.userManager.me.id;
        http.mailId = app.userManager.me.allUnreadAnnouncements.announcements[currentIndex]._id;
        int index = currentIndex;
        http.SetRecieveHandle(data => OnReceive(data, index));
        ServerInterface.Instance.TransferData<Http_ReceiveCoinInAnnouncement, Json_ReceiveCoinInAnnouncement>(http);
    }

    private void OnReceive(Json_ReceiveCoinInAnnouncement data, int index)
    {
        if (data == null)
            return;
        // The balance is replaced with the server's value, as in DailyQuest.
        app.userManager.me.pickCoin = int.Parse(data.userAssetsInfo.pickCoin);
        MarkRead(index);
        if (this != null && index == currentIndex)
        {
            rewardText.text = "+" + data.amount;
        }
    }

    private void MarkRead(int index)
    {
        app.userManager.me.allUnreadAnnouncements.announcements[index].isRead = true;
        if (this != null)
        {
            mailListRTF.Find("Mail" + index).Find("UnreadDot").gameObject.SetActive(false);
        }
    }

    public void OnClickClose()
    {
        PopMe();
    }

    public override void OnClose()
    {
    }
}
