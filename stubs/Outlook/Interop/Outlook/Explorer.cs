// Stand-in declaration of the Outlook interop type Explorer, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An explorer window (the IID is that of its default interface _Explorer); only the current
    /// folder, the current view and the selection are declared.
    /// </summary>
    [ComImport, Guid("00063003-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Explorer
    {
        /// <summary>
        /// Typed as MAPIFolder as in the client; callers cast it to Folder.
        /// </summary>
        [DispId(0x2101)]
        MAPIFolder CurrentFolder { [DispId(0x2101), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// A VARIANT in the client; callers cast it to View.
        /// </summary>
        [DispId(0x2200)]
        object CurrentView { [DispId(0x2200), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(0x2202)]
        Selection Selection { [DispId(0x2202), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
