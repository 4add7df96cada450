using System;

namespace Configuration.Structs
{
    /// <summary>
    /// The file format a reported mail is attached in; the names are those of the settings JSON.
    /// </summary>
    public enum EmailFormat_Json
    {
        eml,
        msg,
    }

    public static class EmailFormat_Json_Methods
    {
        /// <summary>
        /// A missing or unknown format gives msg, which every item can be saved as.
        /// </summary>
        public static EmailFormat_Json FromString(string emailFormat)
        {
            return Enum.TryParse(emailFormat?.Trim(), true, out EmailFormat_Json result) && Enum.IsDefined(typeof(EmailFormat_Json), result) ? result : EmailFormat_Json.msg;
        }
    }
}
