namespace PhishAlert.OP
{
    /// <summary>
    /// The user's answer in the confirmation dialog. The classification is kept for each report
    /// path (our server and Microsoft 365); null where none was chosen.
    /// </summary>
    public class EmailClassificationAndComment
    {
        public EmailClassificationRadioButtonType? EmailClassificationRadioButtonType_ForOurHttpsServer { get; set; }

        public EmailClassificationRadioButtonType? EmailClassificationRadioButtonType_ForM365 { get; set; }

        public string Comment { get; set; } = string.Empty;
    }
}
