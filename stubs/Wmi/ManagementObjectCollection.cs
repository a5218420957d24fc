// Stands in for WMI (System.Management): the instances of a WMI class, read from a file.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// The instances of class C come from C.txt in the folder that WMI_STANDIN_DIR names:
    /// instances separated by blank lines, one Name=Value a line. No folder or no file means no
    /// instances.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects = new List<ManagementObject>();

        internal ManagementObjectCollection(string className)
        {
            string folder = Environment.GetEnvironmentVariable("WMI_STANDIN_DIR");
            string path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, className + ".txt");
            if (path == null || !File.Exists(path))
            {
                return;
            }

            Dictionary<string, string> properties = null;
            foreach (string line in File.ReadAllLines(path))
            {
                int equals = line.IndexOf('=');
                if (line.Trim().Length == 0)
                {
                    properties = null;
                }
                else if (equals > 0)
                {
                    if (properties == null)
                    {
                        properties = new Dictionary<string, string>();
                        _objects.Add(new ManagementObject(className, properties));
                    }
                    properties[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public int Count
        {
            get { return _objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        public void Dispose()
        {
            _objects.Clear();
        }
    }
}
