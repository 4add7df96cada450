namespace Configuration.Structs
{
    /// <summary>
    /// The body of a refused update server call.
    /// </summary>
    public class APIError
    {
        public string Title { get; set; }

        public int Status { get; set; }

        public string Detail { get; set; }
    }
}
