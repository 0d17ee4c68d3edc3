// Stand-in for the WMI classes of System.Management that WMIAlririoCheck calls (Mono's throws
// NotImplementedException). It answers "select * from Win32_ComputerSystem" with one object whose
// Manufacturer is read from the DMI vendor file: /sys/class/dmi/id/sys_vendor, or the file that the
// environment variable DMI_SYS_VENDOR names, for machines without DMI.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class WqlObjectQuery
    {
        public WqlObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; private set; }
    }

    public class ManagementObjectSearcher
    {
        readonly WqlObjectQuery query;

        public ManagementObjectSearcher(WqlObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            string[] words = query.QueryString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Only a query whose last word is Win32_ComputerSystem gets an object in this stub;
            // any other class gives an empty collection, unlike WMI, which queries the class
            // named.
            if (words[words.Length - 1].Equals("Win32_ComputerSystem", StringComparison.OrdinalIgnoreCase))
            {
                string file = Environment.GetEnvironmentVariable("DMI_SYS_VENDOR") ?? "/sys/class/dmi/id/sys_vendor";
                ManagementObject computer = new ManagementObject();
                computer.properties["Manufacturer"] = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                found.Add(computer);
            }
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ManagementObject
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }
}
