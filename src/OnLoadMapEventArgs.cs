/*
 * Map-load event data wrapping a course update description created with each instance.
 */
using System;

public class OnLoadMapEventArgs : EventArgs
{
    public UpdateCourseEventArgs updateArgs = new UpdateCourseEventArgs();
}
