/*
 * Supplies the fixed name and the JSON text for the comments file attached to a report. The JSON
 * object holds the classification as user_disposition_value and the free-text comment.
 */
using System.Collections.Generic;
using System.IO;

using Common.Json;

namespace PhishAlert.OP
{
    internal class UserCommentsJsonFile
    {
        public const string FileName = "KB4UserComments.json";

        public string GetFilePath(string fileExtension)
        {
            return Path.Combine(Path.GetTempPath(), FileName);
        }

        /// <summary>
        /// The classification must have a value, since .Value throws otherwise. The final Replace
        /// works on the escaped JSON text, so a CRLF in a comment, serialized as the characters
        /// \r\n, comes out as \n.
        /// </summary>
        public string GetFileContent(EmailClassificationAndComment emailClassificationAndComment)
        {
            return CommonJsonConverter.SerializeObject(new Dictionary<string, string>() {
                { "user_disposition_value", EmailClassificationRadioButtonType_Methods.ToStringForJson(
                    emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.Value) },
                { "comment", emailClassificationAndComment.Comment }
            }).Replace(@"\r\n", @"\n");
        }
    }
}
