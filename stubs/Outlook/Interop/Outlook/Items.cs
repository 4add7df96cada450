// Stand-in declaration of the Outlook interop type Items, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The items coclass interface; its members are those of its default interface _Items, and its
    /// events are not declared.
    /// </summary>
    [ComImport, Guid("00063041-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Items : _Items
    {
    }
}
