// Stand-in declaration of the Outlook interop type NameSpace, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The MAPI session (the IID is that of its default interface _NameSpace); only the current
    /// user is declared.
    /// </summary>
    [ComImport, Guid("00063002-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface NameSpace
    {
        [DispId(0x2101)]
        Recipient CurrentUser { [DispId(0x2101), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
