// Stand-in declaration of the Outlook interop type _MailItem, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Default interface of a mail item. Its Class property is read only by reflection, so it is
    /// not declared.
    /// </summary>
    [ComImport, Guid("00063034-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _MailItem
    {
        /// <summary>
        /// The session the item belongs to.
        /// </summary>
        [DispId(0xf00b)]
        NameSpace Session { [DispId(0xf00b), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Returned as IDispatch; for an item in a folder it is the folder.
        /// </summary>
        [DispId(0xf001)]
        object Parent { [DispId(0xf001), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(0xf815)]
        Attachments Attachments { [DispId(0xf815), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x9100)]
        string Body { [DispId(0x9100), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0x9100), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x37)]
        string Subject { [DispId(0x37), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0x37), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// BCC and To are semicolon-separated lists of names or addresses.
        /// </summary>
        [DispId(0xe02)]
        string BCC { [DispId(0xe02), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0xe02), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// True keeps no copy of the item in Sent Items once it is sent.
        /// </summary>
        [DispId(0xe01)]
        bool DeleteAfterSubmit { [DispId(0xe01), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(0xe01), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(0xf404)]
        string HTMLBody { [DispId(0xf404), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0xf404), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0xc1a)]
        string SenderName { [DispId(0xc1a), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// False for an item that was never sent, such as a draft.
        /// </summary>
        [DispId(0xf402)]
        bool Sent { [DispId(0xf402), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0xe04)]
        string To { [DispId(0xe04), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0xe04), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0xfa49)]
        OlBodyFormat BodyFormat { [DispId(0xfa49), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(0xfa49), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(0xfafd)]
        PropertyAccessor PropertyAccessor { [DispId(0xfafd), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Can be null, for example for an item in a shared mailbox.
        /// </summary>
        [DispId(0xfad1)]
        Account SendUsingAccount { [DispId(0xfad1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0xf04a), MethodImpl(MethodImplOptions.InternalCall)]
        void Delete();
        /// <summary>
        /// Modal is optional; an omitted argument is passed as missing.
        /// </summary>
        [DispId(0xf0a6), MethodImpl(MethodImplOptions.InternalCall)]
        void Display([In, Optional, MarshalAs(UnmanagedType.Struct)] object Modal);
        /// <summary>
        /// Type is an OlSaveAsType value passed as a VARIANT; when omitted the client saves as MSG.
        /// </summary>
        [DispId(0xf051), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveAs([In, MarshalAs(UnmanagedType.BStr)] string Path, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Type);
        [DispId(0xf813), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        MailItem Forward();
        [DispId(0xf075), MethodImpl(MethodImplOptions.InternalCall)]
        void Send();
    }
}
