/*
 * Wraps a raw window handle in an IWin32Window so WinForms APIs can take it as an owner.
 */
using System.Windows.Forms;

namespace Common.Hwnd
{
    public class HwndToIWin32WindowConversion
    {
        public IWin32Window ToIWin32Window(nint hwnd)
        {
            return new Win32WindowImpl(hwnd);
        }
    }
}
