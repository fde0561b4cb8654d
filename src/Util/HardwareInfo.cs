/*
 * Each getter runs one WMI query through Query and gets back, as text, the property of the first
 * instance found. On machines with several processors, video controllers or disks, only the first
 * instance WMI lists is read.
 */
using System;
using System.Management;

namespace Quasaren.Minedex.PPT.Util
{
    /// <summary>
    /// Reads the hardware through WMI. A value that can't be read is empty.
    /// </summary>
    public static class HardwareInfo
    {
        public static string GetCpuID()
        {
            return Query("Win32_Processor", "ProcessorId");
        }

        public static string GetCPUName()
        {
            return Query("Win32_Processor", "Name");
        }

        public static string GetPhysicalMemory()
        {
            // TotalPhysicalMemory is in bytes, so the result is a byte count such as 17179869184
            // for 16 GiB.
            return Query("Win32_ComputerSystem", "TotalPhysicalMemory");
        }

        public static string GetVideoPNPID()
        {
            return Query("Win32_VideoController", "PNPDeviceID");
        }

        public static string GetDiskSize()
        {
            return Query("Win32_DiskDrive", "Size");
        }

        /// <summary>
        /// The WQL is built by interpolation, so both arguments must be plain WMI names; every
        /// getter above passes fixed ones.
        /// </summary>
        private static string Query(string wmiClass, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}"))
                {
                    foreach (var item in searcher.Get())
                    {
                        // Returns from inside the loop, so later instances are never read, and a
                        // null property value becomes empty.
                        return item[property]?.ToString() ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as an unknown class or a WMI failure, gives empty instead of
                // reaching the caller.
                return string.Empty;
            }

            // Reached when the query finds no instance at all.
            return string.Empty;
        }
    }
}
