/*
 * Message that carries a MiraLesson; constructing it immediately passes it to
 * MessageManager.DispatchMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PurchaseLessonMessage : Message
{
    public MiraLesson lessonData;

    public PurchaseLessonMessage(MiraLesson lessonData)
    {
        this.lessonData = lessonData;

        MessageManager.DispatchMessage(this);
    }
}
