// Stand-in declaration of the Outlook interop type Inspector, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An inspector window (the IID is that of its default interface _Inspector); only the item it
    /// shows is declared.
    /// </summary>
    [ComImport, Guid("00063005-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Inspector
    {
        /// <summary>
        /// Returned as IDispatch because it may be an item of any type.
        /// </summary>
        [DispId(0x2102)]
        object CurrentItem { [DispId(0x2102), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
}
