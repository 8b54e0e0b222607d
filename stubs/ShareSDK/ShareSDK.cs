// Stand-in for MobTech ShareSDK's Unity plugin (cn.sharesdk.unity3d): sign-in answers with the account named by MIRA_* environment variables, sharing answers success, always on a later frame.
using System;
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        WeChat = 22,
        WeChatMoments = 23,
        QQ = 24
    }

    public enum ResponseState
    {
        Success = 1,
        Fail = 2,
        Cancel = 3
    }

    public enum ContentType
    {
        Webpage = 4
    }

    public class ShareContent
    {
        public string title, text, url, imageUrl;
        public ContentType shareType;

        public void SetTitle(string title)
        {
            this.title = title;
        }

        public void SetText(string text)
        {
            this.text = text;
        }

        public void SetUrl(string url)
        {
            this.url = url;
        }

        public void SetImageUrl(string imageUrl)
        {
            this.imageUrl = imageUrl;
        }

        public void SetShareType(ContentType shareType)
        {
            this.shareType = shareType;
        }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable result);

        public EventHandler authHandler;
        public EventHandler showUserHandler;
        public EventHandler shareHandler;

        static ShareSDK instance;
        int lastReqID;

        public static ShareSDK getInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("ShareSDK").AddComponent<ShareSDK>();
            }
            return instance;
        }

        void Awake()
        {
            instance = this;
        }

        // MIRA_WECHAT_UNIONID / MIRA_QQ_OPENID name the account; without one the sign-in fails.
        public int Authorize(PlatformType platform)
        {
            string id = Environment.GetEnvironmentVariable(platform == PlatformType.QQ ? "MIRA_QQ_OPENID" : "MIRA_WECHAT_UNIONID");
            Hashtable result = new Hashtable();
            if (string.IsNullOrEmpty(id))
            {
                result["error_msg"] = "no account set for " + platform;
            }
            else
            {
                result[platform == PlatformType.QQ ? "userID" : "unionid"] = id;
                result["nickname"] = Setting("MIRA_NICKNAME", "Player");
                result["icon"] = Setting("MIRA_AVATAR", "");
                result["province"] = Setting("MIRA_PROVINCE", "");
                result["gender"] = Setting("MIRA_GENDER", "2");
            }
            // The answer is only ever Success or Fail. The real plugin goes through the WeChat or
            // QQ app and reports Cancel when the user backs out of the sign-in.
            return Answer(() => authHandler, string.IsNullOrEmpty(id) ? ResponseState.Fail : ResponseState.Success, platform, result);
        }

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            // The content is ignored and the answer is always Success. The real plugin passes the
            // content to the platform's app and reports the user's outcome, which can be Fail or
            // Cancel.
            return Answer(() => shareHandler, ResponseState.Success, platform, new Hashtable());
        }

        static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        int Answer(Func<EventHandler> handler, ResponseState state, PlatformType platform, Hashtable result)
        {
            int reqID = ++lastReqID;
            StartCoroutine(AnswerLater(handler, reqID, state, platform, result));
            return reqID;
        }

        IEnumerator AnswerLater(Func<EventHandler> handler, int reqID, ResponseState state, PlatformType platform, Hashtable result)
        {
            yield return null;
            EventHandler h = handler();
            if (h != null)
            {
                h(reqID, state, platform, result);
            }
        }
    }
}
