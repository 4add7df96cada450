/*
 * Declares the COM-imported Outlook attachment interface with a read-only file name and a method
 * that writes the attachment's contents to a given path.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("00063007-0000-0000-C000-000000000046")]
    public interface Attachment
    {
        /// <summary>
        /// COM dispatch routes each member by its DispId, so these numbers must stay as declared.
        /// </summary>
        [DispId(0x3704)]
        string FileName { [DispId(0x3704)] [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveAsFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
    }
}
