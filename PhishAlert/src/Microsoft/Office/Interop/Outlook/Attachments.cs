/*
 * Declares the COM-imported, enumerable Outlook attachment collection. Callers can read Count, add
 * an attachment from a source object with an optional type, position and display name, and remove
 * one by index.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Item"), Guid("0006303C-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Attachments : IEnumerable
    {
        [DispId(0x50)]
        int Count { [DispId(0x50), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Each parameter is marshalled as a VARIANT; C# callers may omit the optional ones, and
        /// the interop layer then passes them as missing values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x65)]
        Attachment Add([In, MarshalAs(UnmanagedType.Struct)] object Source, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Type, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Position, [Optional, In, MarshalAs(UnmanagedType.Struct)] object DisplayName);
        [DispId(0x54), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In] int Index);
    }
}
