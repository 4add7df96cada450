/*
 * Shows an error box whose text is the localized send-error prefix followed directly by the
 * exception message, with no separator added.
 */
using Internationalization;
using System;

namespace PhishAlert.OP
{
    class MessageBoxForException
    {
        public void ShowMessageBox_SendError(Exception ex)
        {
            string message = new I18n().Get(StringID.ErrorSendingEmail) + ex.Message;
            new ErrorMessageBox().Show(message);
        }
    }
}
