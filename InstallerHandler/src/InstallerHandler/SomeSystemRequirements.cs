/*
 * Checks minimum installation requirements: at least 2 GiB of RAM, and at least 1 GiB free on the
 * drive holding the product's DATADIR. AreRequirementsMet returns a BoolAndErrorMessage whose Bool
 * is set true only when both checks pass; the disk check runs only after the RAM check passes.
 * RamSizeComputer asks Windows for the installed memory and, when that call fails, sums the WMI
 * Win32_PhysicalMemory capacities instead.
 */
using BrandingNS;
using Logging;
using System.Reflection;
using Logging.Api;
using Logging.Shared;
using System.IO;
using InstallerHandler.Properties;
using System;
using System.Management;
using System.Runtime.InteropServices;
using Pinvoke.Kernel32Dll;

namespace InstallerHandler
{
    class SomeSystemRequirements
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);


        public BoolAndErrorMessage AreRequirementsMet()
        {
            // Bool is set only at the end. A failing check leaves it unset and puts a formatted
            // message in ErrorMessage.
            var bem = new BoolAndErrorMessage();

            bool reqsAreMet = true;


            // Is there enough free disk space?
            // Is there enough RAM?

            const ulong minimumBytesOfRam = 2147483648UL; // 1073741824UL * 2;

            RamSizeComputer rsc = new RamSizeComputer();
            ulong bytesOfRam = rsc.GetRamSize();
            // A size of 0 means no method found a value, and it is let through rather than failing
            // the install.
            if (bytesOfRam > 0
                && bytesOfRam < minimumBytesOfRam)
            {
                // Shows the size in GiB as well as in bytes. For example, 1610612736 bytes gives
                // 1.5 after three divisions by 1024.0.
                bem.ErrorMessage = string.Format(
                    Resources.ID_Error_RamSize,
                    Branding.ProductName_Normal,
                    (((bytesOfRam / 1024.0) / 1024.0) / 1024.0),
                    bytesOfRam);

                reqsAreMet = false;
            }

            Logger.Information($"Found {bytesOfRam} bytes of RAM");


            if (reqsAreMet)
            {
                // Only the root of the data directory path is kept, for example C:\ for
                // C:\ProgramData\x, so free space is measured for that whole drive.
                string driveRootOfDataDir = Path.GetPathRoot(new ProductPaths().GetDirectoryPath(BrandingNS.ProductPathSymbolicName.DATADIR));
                const long minimumBytesOfFreeDiskSpace = 1073741824; //Gb
                // 1073741824 is 1024 to the power of 3.
                if (new DriveInfo(driveRootOfDataDir).AvailableFreeSpace < minimumBytesOfFreeDiskSpace)
                {
                    bem.ErrorMessage = String.Format(
                            Resources.ID_Error_NotEnoughFreeDiskSpace,
                            driveRootOfDataDir);

                    reqsAreMet = false;
                }
            }

            if (reqsAreMet)
            {
                bem.Bool = true;
            }

            return bem;
        }
    }



    class RamSizeComputer
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);


        public ulong GetRamSize()
        {
            ulong memory = 0;
            bool canContinue = true;


            // First method (from BIOSes).

            bool success = NativeMethods.GetPhysicallyInstalledSystemMemory(
                out ulong installedMemoryInKilobytes);
            // On failure, the Win32 error is read right after the call so that later calls cannot
            // replace it before it is logged.
            if (!success)
            {
                int lastWin32Error = Marshal.GetLastWin32Error();
                Logger.Error(
                    $"GetPhysicallyInstalledSystemMemory failed. GetLastError returned {lastWin32Error}.");
            }
            else
            {
                // The API reports kilobytes. For example, 8388608 KB times 1024 is 8589934592
                // bytes. Success sets canContinue to false, so WMI is skipped.
                memory = installedMemoryInKilobytes * 1024; // KB => B
                canContinue = false;
            }

            Logger.Information($"BIOS Ram: {installedMemoryInKilobytes} KB, can continue: {canContinue}");


            // Second method (WMI).

            // Source https://stackoverflow.com/a/21892257

            if (canContinue)
            {
                // Each installed memory module is one row, and their Capacity values are summed.
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory");
                memory = 0;


                foreach (ManagementObject mo in mos.Get())
                {
                    // A row whose Capacity cannot be read or converted is skipped without
                    // affecting the other rows.
                    try
                    {
                        if (mo.Properties["Capacity"].Value != null)
                        {
                            if (mo.Properties["Capacity"].Value.ToString().Length > 0)
                            {
                                Logger.Information($"Adding found capacity {mo.Properties["Capacity"].Value.ToString()}");

                                memory += Convert.ToUInt64(mo.Properties["Capacity"].Value);
                            }
                        }
                    }
                    catch
                    {
                        // Ignored
                    }
                }

                Logger.Information($"Total found capacity {memory}");
            }


            Logger.Debug($"<< result {memory} B");

            return memory;
        }
    }
}
