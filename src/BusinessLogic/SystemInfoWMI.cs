/*
 * Each getter runs one WQL query through Query, which copies the results into a list and disposes
 * the searcher before returning. The getter then maps the WMI properties onto the SystemInfo data
 * classes with Convert. When a query returns several objects, GetOSInfo and GetMemory keep the
 * last object's values and GetProcessorInfo keeps the first's. GetNetworkInfo makes one entry for
 * each adapter that has a connection ID. An empty query result leaves the defaults: null strings,
 * zeros or an empty array.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// System information asked of WMI.
    /// </summary>
    internal static class SystemInfoWMI
    {
        /// <summary>
        /// Names of Win32_NetworkAdapter.NetConnectionStatus, by value.
        /// </summary>
        private static readonly string[] mNetConnectionStatusNames =
        {
            "Disconnected", "Connecting", "Connected", "Disconnecting", "Hardware not present", "Hardware disabled", "Hardware malfunction",
            "Media disconnected", "Authenticating", "Authentication succeeded", "Authentication failed", "Invalid address", "Credentials required"
        };

        internal static SystemInfo.OS GetOSInfo()
        {
            SystemInfo.OS os = new SystemInfo.OS();
            // Normally one object comes back. If there are more, each one overwrites the previous,
            // so the last one wins.
            foreach (ManagementBaseObject mo in Query("SELECT Caption, Version, OSArchitecture FROM Win32_OperatingSystem"))
            {
                os.Name = Convert.ToString(mo["Caption"]);
                os.Version = Convert.ToString(mo["Version"]);
                os.Architecture = Convert.ToString(mo["OSArchitecture"]);
            }

            return os;
        }

        internal static SystemInfo.CPU GetProcessorInfo()
        {
            SystemInfo.CPU cpu = new SystemInfo.CPU();
            foreach (ManagementBaseObject mo in Query("SELECT Name, NumberOfCores, CurrentClockSpeed, DataWidth FROM Win32_Processor"))
            {
                // The first processor is the main one, and every processor counts.
                if (cpu.NumberOfCPUs == 0)
                {
                    // Convert.ToString turns a null Name into an empty string, so Trim cannot
                    // throw. Likewise Convert.ToInt32 turns a null number below into 0.
                    cpu.MainCPU = Convert.ToString(mo["Name"]).Trim();
                    cpu.NumberOfCores = Convert.ToInt32(mo["NumberOfCores"]);
                    cpu.Speed = Convert.ToInt32(mo["CurrentClockSpeed"]);
                    cpu.DataWidth = Convert.ToInt32(mo["DataWidth"]);
                }

                // Counted outside the if, so the first processor is included. The count being 0 is
                // also what marks the first pass.
                cpu.NumberOfCPUs++;
            }

            return cpu;
        }

        /// <summary>
        /// The total physical memory in bytes.
        /// </summary>
        internal static long GetMemory()
        {
            long memory = 0;
            foreach (ManagementBaseObject mo in Query("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
            {
                // Bytes, as WMI reports them. The value stays 0 when the query returns nothing.
                memory = Convert.ToInt64(mo["TotalPhysicalMemory"]);
            }

            return memory;
        }

        internal static SystemInfo.Network[] GetNetworkInfo()
        {
            List<SystemInfo.Network> networkList = new List<SystemInfo.Network>();
            foreach (ManagementBaseObject mo in Query("SELECT AdapterType, NetConnectionID, Description, Speed, NetConnectionStatus FROM Win32_NetworkAdapter"))
            {
                // Only adapters that have a connection are listed.
                if (mo["NetConnectionID"] == null)
                {
                    // Adapters without a NetConnectionID, which have no network connection, are
                    // dropped.
                    continue;
                }

                // A null status converts to 0, so it reads as Disconnected.
                int status = Convert.ToInt32(mo["NetConnectionStatus"]);
                // WMI gives Speed in bit per second, so dividing by 1,000,000 gives Mbit:
                // 1000000000 becomes 1000, and anything under 1 Mbit becomes 0. Status values 0 to
                // 12 index the name table; any other value is kept as its number.
                networkList.Add(new SystemInfo.Network
                {
                    Type = Convert.ToString(mo["AdapterType"]),
                    Name = Convert.ToString(mo["NetConnectionID"]),
                    Description = Convert.ToString(mo["Description"]),
                    Speed = Convert.ToUInt64(mo["Speed"]) / 1000000,
                    Status = status >= 0 && status < mNetConnectionStatusNames.Length ? mNetConnectionStatusNames[status] : status.ToString()
                });
            }

            return networkList.ToArray();
        }

        private static List<ManagementBaseObject> Query(string query)
        {
            List<ManagementBaseObject> results = new List<ManagementBaseObject>();
            // The searcher is disposed when this block ends, so every result is copied into the
            // list first and callers iterate a plain list.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject mo in searcher.Get())
                {
                    results.Add(mo);
                }
            }

            return results;
        }
    }
}
