/*
 * Declares the COM-imported Outlook folder interface with four read-only properties: the folder's
 * default item type, its item collection, its current view and the store that holds it.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("00063006-0000-0000-C000-000000000046")]
    public interface MAPIFolder
    {
        [DispId(0x3106)]
        OlItemType DefaultItemType {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3106)]
            get;
        }
        [DispId(0x3100)]
        Items Items { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x3100), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// The returned View exposes a Name and a ViewType, which together tell how the folder is
        /// being displayed.
        /// </summary>
        [DispId(0x2200)]
        View CurrentView { [DispId(0x2200), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0xfad9)]
        Store Store { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0xfad9), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
