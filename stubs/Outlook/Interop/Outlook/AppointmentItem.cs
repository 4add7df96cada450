// Stand-in declaration of the Outlook interop type AppointmentItem, with only the members the add-in calls.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An appointment (the IID is that of its default interface _AppointmentItem); only the
    /// vCalendar forward is declared.
    /// </summary>
    [ComImport, Guid("00063033-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface AppointmentItem
    {
        /// <summary>
        /// A new mail item with the appointment attached as a vCalendar file.
        /// </summary>
        [DispId(0xf547), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        MailItem ForwardAsVcal();
    }
}
