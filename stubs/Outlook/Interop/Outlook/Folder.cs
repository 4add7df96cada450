// Stand-in declaration of the Outlook interop type Folder, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The folder coclass interface; its members are those of its default interface MAPIFolder,
    /// and its events are not declared.
    /// </summary>
    [ComImport, Guid("00063006-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Folder : MAPIFolder
    {
    }
}
