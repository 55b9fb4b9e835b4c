// Stand-in for WMI (System.Management), which Mono does not implement: answers from this machine's /sys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var items = new List<ManagementObject>();
            // Other class names give an empty collection here, whereas WMI lists any known class
            // and throws ManagementException for an unknown one.
            if (className == "Win32_NetworkAdapterConfiguration")
            {
                foreach (string dir in Dirs("/sys/class/net"))
                {
                    var mo = new ManagementObject();
                    mo.Properties["IPEnabled"] = Read(dir, "type") != "772" && Read(dir, "operstate") == "up";
                    mo.Properties["MacAddress"] = Read(dir, "address")?.ToUpper();
                    items.Add(mo);
                }
            }
            else if (className == "Win32_DiskDrive")
            {
                foreach (string dir in Dirs("/sys/block"))
                {
                    if (!Directory.Exists(Path.Combine(dir, "device"))) continue;
                    var mo = new ManagementObject();
                    mo.Properties["SerialNumber"] = Read(dir, "serial") ?? Read(Path.Combine(dir, "device"), "serial");
                    items.Add(mo);
                }
            }
            return new ManagementObjectCollection(items);
        }

        private static string[] Dirs(string path)
        {
            return Directory.Exists(path) ? Directory.GetDirectories(path) : new string[0];
        }

        private static string Read(string dir, string name)
        {
            string file = Path.Combine(dir, name);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementObject : IDisposable
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            // A property name the object lacks gives null here, unlike System.Management, which
            // throws ManagementException.
            get { return Properties.ContainsKey(propertyName) ? Properties[propertyName] : null; }
        }

        public void Dispose()
        {
        }
    }
}
