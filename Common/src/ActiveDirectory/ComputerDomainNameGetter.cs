/*
 * Finds the name of the domain this computer belongs to. It tries the DNS domain name from the IP
 * global properties first, and uses the domain controller information from Netapi32Dll only when
 * reading those properties throws. A second class reads the same controller information to return
 * the controller's name or address. Both return null rather than throwing when nothing usable is
 * found.
 */
using System;
using Logging.Api;
using Pinvoke;

namespace Common.ActiveDirectory
{
    public class ComputerDomainNameGetter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public string GetComputerDomainName()
        {
            string result = null;

            try
            {
                // This is cleared only once the properties were read without an exception, so the
                // controller query runs only when that read threw; an empty DNS name still clears
                // it, which leaves the result null.
                bool tryDomainControllerQuery = true;

                try
                {
                    string dnsDomainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;

                    if( !string.IsNullOrEmpty( dnsDomainName ) )
                    {
                        result = dnsDomainName;
                    }

                    tryDomainControllerQuery = false;
                }
                catch( Exception e2 )
                {
                    Logger.Error( e2 );
                }

                if( tryDomainControllerQuery )
                {
                    // get Active Directory CONTROLLER INFORMATION

                    Netapi32Dll.NativeTypes.DOMAIN_CONTROLLER_INFO dcInfo;

                    // Only a zero return is read; any other value leaves the result unchanged.
                    if( new Netapi32Dll().DoubleDsGetDcName( null, null, null, out dcInfo ) == 0 )
                    {
                        if( !string.IsNullOrEmpty( dcInfo.DomainName ) )
                        {
                            result = dcInfo.DomainName;
                        }
                    }
                }
            }
            catch( Exception e )
            {
                Logger.Error( e );
            }

            Logger.Debug( $"<< result '{result}'" );

            return result;

        }
    }

    public class ActiveDirectoryDomainControllerNameGetter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public string GetName()
        {
            string result = null;

            try
            {
                // get Active Directory CONTROLLER INFORMATION

                Netapi32Dll.NativeTypes.DOMAIN_CONTROLLER_INFO dcInfo;

                if( new Netapi32Dll().DoubleDsGetDcName( null, null, null, out dcInfo ) == 0 )
                {
                    if( !string.IsNullOrEmpty( dcInfo.DomainControllerName ) )
                    {
                        // Leading and trailing backslashes are removed, so "\\host" becomes
                        // "host"; the address is used only when the name is empty.
                        result = dcInfo.DomainControllerName.Trim( '\\' );
                    }
                    else if( !string.IsNullOrEmpty( dcInfo.DomainControllerAddress ) )
                    {
                        result = dcInfo.DomainControllerAddress.Trim( '\\' );
                    }
                }
            }
            catch( Exception e )
            {
                Logger.Error( e );
            }

            Logger.Debug( $"<< result '{result}'" );

            return result;
        }
    }
}
