// Stand-in declaration of the Outlook interop type MeetingItem, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A meeting request or response (the IID is that of its default interface _MeetingItem); only
    /// the members read or called on it are declared.
    /// </summary>
    [ComImport, Guid("00063062-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface MeetingItem
    {
        [DispId(0xf00b)]
        NameSpace Session { [DispId(0xf00b), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Returned as IDispatch; for an item in a folder it is the folder.
        /// </summary>
        [DispId(0xf001)]
        object Parent { [DispId(0xf001), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [DispId(0x9100)]
        string Body { [DispId(0x9100), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x37)]
        string Subject { [DispId(0x37), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0xc1a)]
        string SenderName { [DispId(0xc1a), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0xf402)]
        bool Sent { [DispId(0xf402), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0xfafd)]
        PropertyAccessor PropertyAccessor { [DispId(0xfafd), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0xf04a), MethodImpl(MethodImplOptions.InternalCall)]
        void Delete();
        /// <summary>
        /// Type is an OlSaveAsType value passed as a VARIANT; when omitted the client saves as MSG.
        /// </summary>
        [DispId(0xf051), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveAs([In, MarshalAs(UnmanagedType.BStr)] string Path, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Type);
        /// <summary>
        /// AddToCalendar true also adds the meeting to the default calendar.
        /// </summary>
        [DispId(0xf760), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        AppointmentItem GetAssociatedAppointment([In] bool AddToCalendar);
    }
}
