namespace Configuration.Structs
{
    /// <summary>
    /// The outcome of a call to the vendor's servers. Message is the server's first error message
    /// or a text of our own; Status and Description are the HTTP status and reason of a refused
    /// call; Data is what a successful call decoded, if anything.
    /// </summary>
    public class WebResult
    {
        public bool IsError { get; set; }

        public string Message { get; set; } = string.Empty;

        public string Status { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public object Data { get; set; }

        public WebResult(bool isErrorDefaultValue)
        {
            IsError = isErrorDefaultValue;
        }

        public override string ToString()
        {
            return $"IsError {IsError} Message '{Message}' Status '{Status}' Description '{Description}' Data '{Data}'";
        }
    }
}
