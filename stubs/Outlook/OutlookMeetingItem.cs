// Stand-in for Outlook's MeetingItem (a meeting request received as mail) and the AppointmentItem
// it belongs to, with only the members the add-in calls: a received request, read from an .eml
// file (OutlookItem.Load), and the vCalendar forward of its appointment.

using System.IO;
using System.Linq;
using System.Text;
using MimeKit;

namespace OutlookHost
{
    [InteropInterface("Microsoft.Office.Interop.Outlook.MeetingItem")]
    public class OutlookMeetingItem : OutlookItem
    {
        // The request's text/calendar part.
        private readonly string calendar;

        protected OutlookMeetingItem(OutlookNameSpace session, OutlookFolder parent, string calendar)
            : base(session, parent)
        {
            this.calendar = calendar;
        }

        /// <summary>OlObjectClass.olMeetingRequest (53), read by the add-in through reflection.</summary>
        public object Class => InteropBridge.EnumValue("Microsoft.Office.Interop.Outlook.OlObjectClass", 53);

        public string Body { get; private set; } = string.Empty;

        /// <summary>There is no calendar folder here, so AddToCalendar adds the meeting nowhere.</summary>
        public object GetAssociatedAppointment(bool AddToCalendar)
        {
            return InteropBridge.New<OutlookAppointmentItem>(session, parent, Subject, calendar);
        }

        protected override void Read(MimeMessage message)
        {
            Body = message.TextBody ?? string.Empty;
        }
    }

    [InteropInterface("Microsoft.Office.Interop.Outlook.AppointmentItem")]
    public class OutlookAppointmentItem
    {
        private readonly OutlookNameSpace session;
        private readonly OutlookFolder parent;
        private readonly string subject;
        private readonly string calendar;

        protected OutlookAppointmentItem(OutlookNameSpace session, OutlookFolder parent, string subject, string calendar)
        {
            this.session = session;
            this.parent = parent;
            this.subject = subject;
            this.calendar = calendar;
        }

        /// <summary>
        /// A new mail item with the appointment attached as "&lt;subject&gt;.vcs". Outlook writes
        /// the appointment as vCalendar 1.0; this one attaches the request's own calendar text.
        /// </summary>
        public object ForwardAsVcal()
        {
            var forward = InteropBridge.New<OutlookMailItem>(session, parent);
            forward.Subject = subject;
            string fileName = new string(subject.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()) + ".vcs";
            forward.Attachments.AddAttachment(fileName, Encoding.UTF8.GetBytes(calendar));
            return forward;
        }
    }
}
