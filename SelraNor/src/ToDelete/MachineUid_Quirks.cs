using System;
using System.Linq;

namespace SelraNor.ToDelete
{
    /// <summary>
    /// Keeps the machine UID from changing with adapters that come and go.
    /// </summary>
    internal class MachineUid_Quirks
    {
        /// <summary>
        /// Virtual, tunnel and loopback adapters are created and removed by other software, so
        /// their MAC addresses don't identify the machine.
        /// </summary>
        private static readonly string[] NotMachineBoundNicDescriptions = { "virtual", "vpn", "tunnel", "loopback", "pseudo", "tap-" };

        public bool CanUseMacAddressOfThisNic(string description)
        {
            var lowerCaseDescription = (description ?? string.Empty).ToLowerInvariant();
            return !NotMachineBoundNicDescriptions.Any(lowerCaseDescription.Contains);
        }

        /// <summary>
        /// With neither a MAC address nor a BIOS identifier ("uuid::"), only the stored UUID would
        /// be left, so the machine's name is added.
        /// </summary>
        public void EnrichConcatenatedStringIfNeeded(ref string concatenatedString)
        {
            if (concatenatedString.EndsWith("::", StringComparison.Ordinal))
            {
                concatenatedString += Environment.MachineName;
            }
        }
    }
}
