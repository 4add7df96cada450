using System.Collections.Generic;

namespace Configuration.Structs
{
    /// <summary>
    /// The body of a refused phish-alert API call: {"errors":[{"message":"..."}]}.
    /// </summary>
    public class ApiErrorList
    {
        public List<ApiErrorListItem> errors;
    }

    public class ApiErrorListItem
    {
        public string message;
    }
}
