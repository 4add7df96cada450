namespace PhishAlert.OP
{
    /// <summary>
    /// What the user says a reported mail is, chosen in the confirmation dialog.
    /// </summary>
    public enum EmailClassificationRadioButtonType
    {
        Phish_Suspicious,
        Spam,
        Unknown,
    }
}
