// Stand-in declaration of the Outlook interop type PropertyAccessor, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reads MAPI properties of an item by schema name (the IID is that of its default interface
    /// _PropertyAccessor).
    /// </summary>
    [ComImport, Guid("0006302D-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface PropertyAccessor
    {
        /// <summary>
        /// SchemaName is a property tag URL such as
        /// "http://schemas.microsoft.com/mapi/proptag/0x007D001E"; the value comes back as a
        /// VARIANT, and the client throws when the property is absent.
        /// </summary>
        [DispId(0xfafb), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
        object GetProperty([In, MarshalAs(UnmanagedType.BStr)] string SchemaName);
    }
}
