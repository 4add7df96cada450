// Stand-in declaration of the Outlook interop type MailItem, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The mail item coclass interface; its members are those of its default interface _MailItem,
    /// and its events are not declared.
    /// </summary>
    [ComImport, Guid("00063034-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface MailItem : _MailItem
    {
    }
}
