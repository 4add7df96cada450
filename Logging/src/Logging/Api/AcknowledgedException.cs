using System;

namespace Logging.Api
{
    /// <summary>
    /// Names the exceptions that are logged and then deliberately not thrown on, such as those
    /// caught at the top of a thread. Log lines mark them with "[AcknowledgedException]".
    /// </summary>
    public class AcknowledgedException : Exception
    {
    }
}
