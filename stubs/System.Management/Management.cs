// Stand-in for WMI (System.Management), Windows' management service, which Mono on Linux does
// not provide. Only the members the program calls are here. Win32_BIOS.SerialNumber is this
// machine's /etc/machine-id; Win32_Processor.ProcessorId is the first "model name" line of
// /proc/cpuinfo, or its first "CPU part" line where there is none. Other classes have no instances.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string propertyName, object value)
        {
            properties[propertyName] = value;
        }

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
        }

        public object GetPropertyValue(string propertyName)
        {
            return properties[propertyName];
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            if (string.Equals(className, "Win32_BIOS", StringComparison.OrdinalIgnoreCase))
                objects.Add(new ManagementObject("SerialNumber", File.ReadAllText("/etc/machine-id").Trim()));
            else if (string.Equals(className, "Win32_Processor", StringComparison.OrdinalIgnoreCase))
                objects.Add(new ManagementObject("ProcessorId", CpuInfoValue("model name") ?? CpuInfoValue("CPU part")));
            return new ManagementObjectCollection(objects);
        }

        private static string CpuInfoValue(string key)
        {
            string line = File.ReadAllLines("/proc/cpuinfo")
                .FirstOrDefault(l => l.Split(':')[0].Trim() == key);
            return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// Answers "select * from Class" with the instances of that class.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            string[] words = queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new ManagementClass(words[words.Length - 1]).GetInstances();
        }
    }
}
