// Stands in for WMI (System.Management): the entry points that the checks use.
using System.ComponentModel;

namespace System.Management
{
    public class ManagementClass : Component
    {
        private readonly string _className;

        public ManagementClass(string className)
        {
            _className = className;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(_className);
        }
    }

    /// <summary>
    /// Answers "SELECT ... FROM Class" with every instance of the class.
    /// </summary>
    public class ManagementObjectSearcher : Component
    {
        private readonly string _className;

        public ManagementObjectSearcher(string queryString)
        {
            int from = queryString.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
            _className = queryString.Substring(from + 6).Trim().Split(' ')[0];
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(_className);
        }
    }
}
