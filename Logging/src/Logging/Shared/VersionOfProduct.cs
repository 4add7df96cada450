using System;

namespace Logging.Shared
{
    /// <summary>
    /// The build gives every product assembly the product's version, so this assembly's is it.
    /// </summary>
    public class VersionOfProduct
    {
        public Version GetVersionOfProduct()
        {
            return typeof(VersionOfProduct).Assembly.GetName().Version;
        }
    }
}
