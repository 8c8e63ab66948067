// Stand-in for Windows Management Instrumentation (System.Management), which Mono does not implement.
// Compiled into the exe where the build is not on Windows. It holds only the members that
// WebController.getHWID calls, and answers its three queries with values read from this machine.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly string path;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ManagementObject(string path)
        {
            this.path = path;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }

        /// <summary>
        /// Fills the properties of the class that the path names (the part before any '.').
        /// </summary>
        public void Get()
        {
            switch (path.Split('.')[0].Trim().ToLowerInvariant())
            {
                case "win32_processor":
                    properties["ProcessorID"] = read("/proc/cpuinfo", "model name");
                    break;
                case "win32_logicaldisk":
                    properties["VolumeSerialNumber"] = read("/etc/machine-id", "");
                    break;
                case "win32_baseboard":
                    properties["SerialNumber"] = read("/sys/class/dmi/id/board_serial", "");
                    break;
            }
        }

        // The value of the first line that starts with key ("key : value", or the whole line when key
        // is empty); empty where the file can't be read.
        private static string read(string file, string key)
        {
            try
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (key == "")
                        return line.Trim();
                    if (line.StartsWith(key))
                        return line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// "SELECT * FROM class": one object of that class.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            int from = queryString.LastIndexOf(" from ", StringComparison.OrdinalIgnoreCase);
            ManagementObject managementObject = new ManagementObject(queryString.Substring(from + 6));
            managementObject.Get();
            return new ManagementObjectCollection { managementObject };
        }
    }
}
