// Stand-in declaration of the Outlook interop type OlObjectClass, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The class of an Outlook object as its Class property reports it; the values are the
    /// client's type library values, so they must not be renumbered.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlObjectClass")]
    public enum OlObjectClass
    {
        olMail = 43,
        olMeetingRequest = 53
    }
}
