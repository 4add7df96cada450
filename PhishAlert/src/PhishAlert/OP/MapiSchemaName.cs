namespace PhishAlert.OP
{
    internal class MapiSchemaName
    {
        /// <summary>
        /// MAPI property tag for the transport message headers as an 8-bit string (type 001E).
        /// </summary>
        public const string PR_TRANSPORT_MESSAGE_HEADERS_A = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
    }
}
