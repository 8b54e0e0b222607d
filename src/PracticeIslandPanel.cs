using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The practice island's song rows, which PracticeIslandLessonParent scrolls to the latest one.
/// </summary>
public class PracticeIslandPanel : Panel
{
    [HideInInspector]
    public List<PracticeIslandLessonItem> itemList = new List<PracticeIslandLessonItem>();
}
