using System.Collections.Generic;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    /// Named values written into a recording's manifest.
    /// </summary>
    public class RuntimeProperties
    {
        private Dictionary<string, string> m_properties = new Dictionary<string, string>();

        /// <summary>
        /// Adds or replaces a property of the caller's.
        /// </summary>
        public void AddProperty(string name, string value)
        {
            m_properties[name] = value;
        }

        /// <summary>
        /// Adds or replaces a property that the runtime itself keeps, such as Manifest.RequestExecutions.
        /// </summary>
        internal void AddInternalProperty(string name, string value)
        {
            m_properties[name] = value;
        }

        public string this[string name]
        {
            get
            {
                string value;
                m_properties.TryGetValue(name, out value);
                return value;
            }
        }

        internal IDictionary<string, string> Items { get { return m_properties; } }
    }
}
