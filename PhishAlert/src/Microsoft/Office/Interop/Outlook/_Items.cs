/*
 * Declares the COM-imported, enumerable Outlook item collection with only Add, which takes an
 * optional item-type VARIANT and returns the new item as IDispatch.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport, DefaultMember("Item"), Guid("00063041-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Items : IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5f)] [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([In, Optional, MarshalAs(UnmanagedType.Struct)] object Type);
    }
}
