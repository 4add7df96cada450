using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    public class Netapi32Dll
    {
        /// <summary>
        /// Skips the cached controller and searches again.
        /// </summary>
        private const uint DS_FORCE_REDISCOVERY = 0x1;

        /// <summary>
        /// Asks for DNS names rather than flat names.
        /// </summary>
        private const uint DS_RETURN_DNS_NAME = 0x40000000;

        public static class NativeTypes
        {
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct DOMAIN_CONTROLLER_INFO
            {
                public string DomainControllerName;
                public string DomainControllerAddress;
                public uint DomainControllerAddressType;
                public Guid DomainGuid;
                public string DomainName;
                public string DnsForestName;
                public uint Flags;
                public string DcSiteName;
                public string ClientSiteName;
            }
        }

        /// <summary>
        /// The buffer it returns belongs to netapi32 and must go back through NetApiBufferFree.
        /// </summary>
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int DsGetDcName(string computerName, string domainName, IntPtr domainGuid, string siteName, uint flags, out IntPtr domainControllerInfo);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// A failed first call may come from a cached controller that is gone, so the second call
        /// forces the rediscovery.
        /// </summary>
        /// <returns>The Windows error code; 0 is success, and only then is the info filled.</returns>
        public int DoubleDsGetDcName(string computerName, string domainName, string siteName, out NativeTypes.DOMAIN_CONTROLLER_INFO domainControllerInfo)
        {
            // Set first, so the out parameter holds a value on every path.
            domainControllerInfo = default(NativeTypes.DOMAIN_CONTROLLER_INFO);

            var errorCode = DsGetDcName(computerName, domainName, IntPtr.Zero, siteName, DS_RETURN_DNS_NAME, out var buffer);
            if (errorCode != 0)
            {
                // The second call is made only after the first fails, so a working cache costs no
                // rediscovery.
                errorCode = DsGetDcName(computerName, domainName, IntPtr.Zero, siteName, DS_RETURN_DNS_NAME | DS_FORCE_REDISCOVERY, out buffer);
            }

            if (errorCode == 0)
            {
                // PtrToStructure copies the strings into managed memory, so freeing the buffer
                // next leaves the info intact.
                domainControllerInfo = (NativeTypes.DOMAIN_CONTROLLER_INFO)Marshal.PtrToStructure(buffer, typeof(NativeTypes.DOMAIN_CONTROLLER_INFO));
                NetApiBufferFree(buffer);
            }

            return errorCode;
        }
    }
}
