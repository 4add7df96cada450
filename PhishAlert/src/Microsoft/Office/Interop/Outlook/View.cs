/*
 * Declares the COM-imported Outlook view interface: a readable and writable Name, which is also
 * the default member, and a read-only ViewType in OlViewType numbering.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Name"), Guid("00063095-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface View
    {
        [DispId(0)]
        string Name { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x194)]
        OlViewType ViewType { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x194)] get; }
    }
}
