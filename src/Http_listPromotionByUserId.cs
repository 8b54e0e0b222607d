/*
 * A promotion reply holding per-channel payloads, with a lookup that picks the payload matching
 * the running app's channel.
 */
using System;
using UnityEngine;

// Json
[Serializable]
public class Json_normalPromotion
{
    public Json_normalPromotionPayload[] payload;

    /// <summary>
    /// Returns null for a missing or empty array. Otherwise it returns the first entry matching the
    /// app's channelType, falling back to payload[0]; with channels x and y, an app on z gets x.
    /// </summary>
    public Json_normalPromotionPayload GetPromotionPayloadByChannel()
    {
        if (payload == null || payload.Length <= 0)
        {
            return null;
        }

        for (int i = 0; i < payload.Length; i++)
        {
            if (payload[i].channel == MiraApplication.getInstance().channelType)
            {
                return payload[i];
            }
        }

        return payload[0];
    }
}

[Serializable]
public class Json_normalPromotionPayload
{
    public string channel;
    public string tabTitle;
    public string imageBeforePurchase;
    public string imageAfterPurchase;
    public string displayCountdownTimer;
    public string countdownTimerInSeconds;
    public string eligible;
    public string startDate;
    public string currentDate;
    public string endDate;
}
