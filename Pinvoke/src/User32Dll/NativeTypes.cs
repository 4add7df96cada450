using System;

namespace Pinvoke.User32Dll.NativeTypes
{
    /// <summary>
    /// The nCmdShow values of ShowWindow.
    /// </summary>
    public enum ShowWindows
    {
        SW_HIDE = 0,
        SW_SHOW = 5,
        SW_MINIMIZE = 6,
    }

    public enum ShowWindowCommands
    {
        Hide = 0,
    }

    /// <summary>
    /// The uType flags of MessageBox: one button set, ORed with an icon and a modality.
    /// </summary>
    [Flags]
    public enum MessageBoxType : uint
    {
        OK = 0x0,
        YesNo = 0x4,
        IconError = 0x10,
        MB_SYSTEMMODAL = 0x1000,
    }

    /// <summary>
    /// The button that closed a MessageBox; None when the box could not be shown.
    /// </summary>
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }
}
