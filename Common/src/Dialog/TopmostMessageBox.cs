/*
 * Shows a Win32 message box that is forced system-modal by OR-ing MB_SYSTEMMODAL into the caller's
 * flags, which also gives it the topmost style. Show_Logged makes the same call and then logs the
 * text and the button the user chose.
 */
using System;
using System.Reflection;
using Logging.Api;
using Pinvoke.User32Dll;
using Pinvoke.User32Dll.NativeTypes;

namespace Common.Dialog
{
    public class TopmostMessageBox
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MessageBoxResult Show(IntPtr windowHandle, string text, string caption, MessageBoxType messageBoxType)
        {
            var user32 = new User32Dll();
            // The caller's own flags are kept; MB_SYSTEMMODAL is only added to them.
            return user32.MessageBox(windowHandle, text, caption, MessageBoxType.MB_SYSTEMMODAL | messageBoxType);
        }

        public MessageBoxResult Show_Logged(IntPtr windowHandle, string text, string caption, MessageBoxType messageBoxType)
        {
            var result = Show(windowHandle, text, caption, messageBoxType);

            Logger.Debug($"<< '{text}' result '{result}'");

            return result;
        }
    }
}
