// Stand-in declaration of the Outlook interop type Account, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A mail account of the profile (the IID is that of its default interface _Account).
    /// </summary>
    [ComImport, Guid("000630C5-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Account
    {
        [DispId(0xfad4)]
        string SmtpAddress { [DispId(0xfad4), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// The user identity of the account; its Name is the display name.
        /// </summary>
        [DispId(0xfc6e)]
        Recipient CurrentUser { [DispId(0xfc6e), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
