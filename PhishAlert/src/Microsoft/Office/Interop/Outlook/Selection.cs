/*
 * Declares the COM-imported, enumerable Outlook selection, with a Count and a default indexer that
 * takes a VARIANT index.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("00063087-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Selection : IEnumerable
    {
        [DispId(80)]
        int Count { [DispId(80), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Each item comes back as a plain IDispatch object, so callers must cast it to the item
        /// interface they expect.
        /// </summary>
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
