/*
 * Keys for translated strings. The ToString of each name is matched against the String ID
 * attributes in the XML.
 */
namespace Internationalization
{
    public enum StringID
    {
        CongratulationsDialog_Title,

        OK,

        ErrorDialog_Message,

        ErrorDialog_Description,

        EmailDoesNotContainHeaders,

        ErrorExportingToEmlOrMsg,

        ErrorSendingEmail
    }
}
