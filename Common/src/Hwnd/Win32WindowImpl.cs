/*
 * A minimal IWin32Window that returns the handle it was built with. It lets a native window handle
 * be passed where WinForms expects an owner window, for example when showing a dialog.
 */
using System;
using System.Windows.Forms;

namespace Common.Hwnd
{
    // see https://social.msdn.microsoft.com/Forums/vstudio/en-US/fe5b1ac9-2105-42dc-bf72-f4f081aff81b/get-parent-form-handle-as-iwin32window-by-its-name?forum=csharpgeneral
    // see https://stackoverflow.com/questions/5376037/how-can-a-winform-know-the-dialog-name-of-its-parent

    internal class Win32WindowImpl : IWin32Window
    {
        /// <summary>
        /// No check is made on the handle, so a zero handle is stored and returned as is.
        /// </summary>
        private readonly IntPtr handle;

        public Win32WindowImpl(IntPtr handle)
        {
            this.handle = handle;
        }

        public IntPtr Handle => handle;
    }
}
