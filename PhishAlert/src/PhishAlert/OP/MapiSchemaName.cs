namespace PhishAlert.OP
{
    internal class MapiSchemaName
    {
        /// <summary>
        /// MAPI property tag for the transport message headers as a Unicode string.
        /// </summary>
        public const string PR_TRANSPORT_MESSAGE_HEADERS_W = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
    }
}
