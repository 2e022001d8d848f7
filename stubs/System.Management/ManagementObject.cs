// Stand-in for Windows Management Instrumentation (System.Management), which Mono leaves
// unimplemented: one WMI object as a table of named properties.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        internal Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get
            {
                object value;
                Properties.TryGetValue(propertyName, out value);
                return value;
            }
        }
    }
}
