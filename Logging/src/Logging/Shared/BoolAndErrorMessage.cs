namespace Logging.Shared
{
    /// <summary>
    /// The answer of a check: Bool, and when it tells of a problem, the text for the user.
    /// </summary>
    public class BoolAndErrorMessage
    {
        public bool Bool { get; set; }

        public string ErrorMessage { get; set; } = string.Empty;
    }
}
