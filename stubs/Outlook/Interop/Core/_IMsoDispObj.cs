// Stand-in declaration of the Office interop type _IMsoDispObj, with only the members the add-in calls.
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base of the Office shared objects, here only so LanguageSettings can derive from it; the
    /// add-in calls none of its members (Application, Creator), so none are declared.
    /// </summary>
    [ComImport, Guid("000C0300-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _IMsoDispObj
    {
    }
}
