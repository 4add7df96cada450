namespace Configuration.Structs
{
    /// <summary>
    /// Where a reported mail is forwarded to, and the prefix of the forward's subject.
    /// </summary>
    public class ReportNonSimulated_ForwardInfo
    {
        public string[] Emails { get; set; } = new string[0];

        public string SubjectPrefix { get; set; } = string.Empty;
    }
}
