/*
 * Course update event data: an UpdateState mode plus an optional int-keyed course dictionary.
 */
using System;
using System.Collections.Generic;

public class UpdateCourseEventArgs : EventArgs
{
    public enum UpdateState
    {
        AccordingToData,
        AllEnable,
        AllLock,
        Custom,
    }

    public UpdateState updateState;
    public Dictionary<int, MiraCourse> customUpdateCourseList;
}
