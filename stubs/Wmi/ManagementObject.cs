// Stands in for WMI (System.Management): one instance of a WMI class and its properties.
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Management
{
    /// <summary>
    /// Property values are kept as strings; a property that the instance does not list reads
    /// null.
    /// </summary>
    public class ManagementBaseObject : Component
    {
        private readonly string _className;
        private readonly Dictionary<string, string> _properties;

        internal ManagementBaseObject(string className, Dictionary<string, string> properties)
        {
            _className = className;
            _properties = properties;
            Properties = new PropertyDataCollection(this);
        }

        public PropertyDataCollection Properties { get; private set; }

        public object this[string propertyName]
        {
            get
            {
                string value;
                // System.Management throws a ManagementException for a property the class does not
                // define and returns CIM-typed values such as UInt32; this stub returns null
                // instead and always a string.
                return _properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public override string ToString()
        {
            return _className;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, Dictionary<string, string> properties)
            : base(className, properties)
        {
        }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject _owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            _owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get { return new PropertyData(_owner[propertyName]); }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
