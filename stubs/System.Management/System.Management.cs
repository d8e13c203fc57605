// Stand-in for System.Management (WMI), which Mono ships but does not implement. It holds only the
// members that Galmezo.BusinessLogic.SystemInfoWMI calls, and answers the WMI classes and properties
// that SystemInfoWMI asks for from this machine's own state: /etc/os-release, /proc, Environment and
// NetworkInterface. Built as System.Management 4.0.0.0, delay-signed with the public key of Mono's own
// copy, so that Mono loads it in that copy's place when its folder is on MONO_PATH.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> mProperties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            mProperties = properties;
        }

        public object this[string propertyName]
        {
            // A property that the stub did not fill throws KeyNotFoundException here, where the
            // real class throws ManagementException.
            get { return mProperties[propertyName]; }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> mObjects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            mObjects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(mObjects);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementBaseObject> mObjects;
            private int mIndex = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> objects)
            {
                mObjects = objects;
            }

            public ManagementBaseObject Current
            {
                get { return mObjects[mIndex]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return ++mIndex < mObjects.Count;
            }

            public void Reset()
            {
                mIndex = -1;
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string mClassName;

        /// <summary>
        /// Takes a query of the form "SELECT ... FROM class"; every property of the class is answered.
        /// </summary>
        public ManagementObjectSearcher(string queryString)
        {
            mClassName = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public ManagementObjectCollection Get()
        {
            List<Dictionary<string, object>> objects;
            switch (mClassName.ToLowerInvariant())
            {
                case "win32_operatingsystem": objects = OperatingSystems(); break;
                case "win32_processor": objects = Processors(); break;
                case "win32_computersystem": objects = ComputerSystems(); break;
                case "win32_networkadapter": objects = NetworkAdapters(); break;
                default: throw new NotSupportedException("This stand-in does not answer " + mClassName);
            }

            return new ManagementObjectCollection(objects.Select(o => new ManagementBaseObject(o)).ToList());
        }

        public void Dispose()
        {
        }

        private static List<Dictionary<string, object>> OperatingSystems()
        {
            string caption = Environment.OSVersion.ToString();
            if (File.Exists("/etc/os-release"))
            {
                Match name = Regex.Match(File.ReadAllText("/etc/os-release"), "^PRETTY_NAME=\"?([^\"\\n]*)", RegexOptions.Multiline);
                if (name.Success)
                    caption = name.Groups[1].Value;
            }

            return new List<Dictionary<string, object>>
            {
                new Dictionary<string, object>
                {
                    { "Caption", caption },
                    { "Version", Environment.OSVersion.Version.ToString() },
                    { "OSArchitecture", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit" }
                }
            };
        }

        /// <summary>
        /// One object for each physical processor package in /proc/cpuinfo.
        /// </summary>
        private static List<Dictionary<string, object>> Processors()
        {
            List<Dictionary<string, string>> logical = File.ReadAllText("/proc/cpuinfo")
                .Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(block => block.Split('\n').Where(l => l.Contains(':'))
                    .GroupBy(l => l.Substring(0, l.IndexOf(':')).Trim(), l => l.Substring(l.IndexOf(':') + 1).Trim())
                    .ToDictionary(g => g.Key, g => g.First()))
                .Where(fields => fields.ContainsKey("processor"))
                .ToList();

            List<Dictionary<string, object>> packages = new List<Dictionary<string, object>>();
            foreach (IGrouping<string, Dictionary<string, string>> package in logical.GroupBy(f => Field(f, "physical id", "0")))
            {
                Dictionary<string, string> first = package.First();
                double mhz;
                string mhzText = Field(first, "cpu MHz", null);
                if (mhzText == null)
                {
                    string freqFile = "/sys/devices/system/cpu/cpu" + first["processor"] + "/cpufreq/scaling_cur_freq";
                    // Without a cpu MHz line or a cpufreq file, the speed is 0, where WMI reports
                    // the processor's current speed. scaling_cur_freq is in kHz, hence the
                    // division by 1000.
                    mhz = File.Exists(freqFile) ? double.Parse(File.ReadAllText(freqFile).Trim()) / 1000 : 0;
                }
                else
                {
                    mhz = double.Parse(mhzText, System.Globalization.CultureInfo.InvariantCulture);
                }

                // When cpuinfo has no cpu cores line, NumberOfCores falls back to the count of
                // logical processors in the package, whereas WMI reports physical cores.
                packages.Add(new Dictionary<string, object>
                {
                    { "Name", Field(first, "model name", Field(first, "Hardware", "CPU part " + Field(first, "CPU part", "unknown"))) },
                    { "NumberOfCores", uint.Parse(Field(first, "cpu cores", package.Count().ToString())) },
                    { "CurrentClockSpeed", (uint)Math.Round(mhz) },
                    { "DataWidth", (ushort)(Environment.Is64BitOperatingSystem ? 64 : 32) }
                });
            }

            return packages;
        }

        private static List<Dictionary<string, object>> ComputerSystems()
        {
            Match memTotal = Regex.Match(File.ReadAllText("/proc/meminfo"), @"^MemTotal:\s+(\d+) kB", RegexOptions.Multiline);
            return new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> { { "TotalPhysicalMemory", ulong.Parse(memTotal.Groups[1].Value) * 1024 } }
            };
        }

        private static List<Dictionary<string, object>> NetworkAdapters()
        {
            // NetConnectionID is never null here, so every interface, loopback included, gets past
            // SystemInfoWMI's filter. Real WMI leaves the ID null for adapters without a
            // connection. Status is only ever 2 or 7.
            return NetworkInterface.GetAllNetworkInterfaces().Select(nic => new Dictionary<string, object>
            {
                { "AdapterType", nic.NetworkInterfaceType.ToString() },
                { "NetConnectionID", nic.Name },
                { "Description", nic.Description },
                { "Speed", (ulong)Math.Max(0, nic.Speed) },
                // 2 is Connected and 7 Media disconnected.
                { "NetConnectionStatus", (ushort)(nic.OperationalStatus == OperationalStatus.Up ? 2 : 7) }
            }).ToList();
        }

        private static string Field(Dictionary<string, string> fields, string name, string fallback)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : fallback;
        }
    }
}
