// Stand-in for Plugin.Segmented's SegmentSelectEventArgs (the package is not served here): the
// index of the newly selected segment.
using System;

namespace Plugin.Segmented.Event
{
    public class SegmentSelectEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }
}
