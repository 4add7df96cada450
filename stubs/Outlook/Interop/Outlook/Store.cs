// Stand-in declaration of the Outlook interop type Store, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// A message store (the IID is that of its default interface _Store). The add-in reads only
    /// IsConversationEnabled, and that by reflection, so no member is declared.
    /// </summary>
    [ComImport, Guid("000630C7-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Store
    {
    }
}
