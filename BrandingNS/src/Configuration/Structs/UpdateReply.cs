using System.Collections.Generic;

namespace Configuration.Structs
{
    /// <summary>
    /// The update server's answer: the newer packages it offers for the request.
    /// </summary>
    public class UpdateReply
    {
        public List<installed_package> available_packages = new List<installed_package>();
    }
}
