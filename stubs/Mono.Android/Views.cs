// Stand-in for Android.Views.Window (Mono.Android): the activity's window and how it makes room for the keyboard.
using System;

namespace Android.Views
{
    public class Window
    {
        public SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }

    [Flags]
    public enum SoftInput
    {
        AdjustUnspecified = 0x00,
        AdjustResize = 0x10,
        AdjustPan = 0x20
    }
}
