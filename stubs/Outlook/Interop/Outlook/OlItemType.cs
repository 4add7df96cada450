// Stand-in declaration of the Outlook interop type OlItemType, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The kind of item a folder holds or Items.Add creates; the value is the client's type
    /// library value, so it must not be renumbered.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType
    {
        olMailItem = 0
    }
}
