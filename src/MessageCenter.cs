/*
 * Static event hub. Each EventHandler field is a subscription point, and its matching method
 * raises it with the given sender and args, doing nothing when no handler is attached. Because the
 * fields are static, handlers stay attached across panels until removed.
 */
using System;
using UnityEngine;

public class MessageCenter
{
    public static EventHandler RefreshPickCoinEvent;//RefreshPickCoin(this, EventArgs.Empty)

    public static void RefreshPickCoin(System.Object sender, EventArgs e)
    {
        // The null check is what makes raising an event with no subscribers a no-op instead of a
        // NullReferenceException.
        if (RefreshPickCoinEvent != null)
        {
            RefreshPickCoinEvent(sender, e);
        }
    }

    public static EventHandler PurchasePracticeSuccessEvent;

    public static void PurchasePracticeSuccess(System.Object sender, EventArgs e)
    {
        if (PurchasePracticeSuccessEvent != null)
        {
            PurchasePracticeSuccessEvent(sender, e);
        }
    }

    public static EventHandler UpdateAvatarEvent;

    public static void UpdateAvatar(System.Object sender, EventArgs e)
    {
        if (UpdateAvatarEvent != null)
        {
            UpdateAvatarEvent(sender, e);
        }
    }
}
