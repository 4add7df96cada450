// Stand-in declaration of the Outlook interop type ExchangeUser, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An Exchange mailbox user (the IID is that of its default interface _ExchangeUser); only the
    /// display name and the primary SMTP address are declared.
    /// </summary>
    [ComImport, Guid("000630C9-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface ExchangeUser
    {
        [DispId(0x3001)]
        string Name { [DispId(0x3001), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0xfaf5)]
        string PrimarySmtpAddress { [DispId(0xfaf5), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
