using System;

namespace Connectivity.Request.Runtime.Attributes
{
    /// <summary>
    /// Names a request class for recording: its name, its version and the id that the registry
    /// holds its type under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RequestAttribute : Attribute
    {
        private String m_name;
        private Int64 m_version;
        private Guid m_id;

        /// <summary>
        /// The id is given as a string because an attribute argument cannot be a Guid.
        /// </summary>
        public RequestAttribute(String name, Int64 version, String id)
        {
            m_name = name;
            m_version = version;
            m_id = new Guid(id);
        }

        /// <summary>
        /// Name of Request
        /// </summary>
        public String Name { get { return m_name; } }

        /// <summary>
        /// Version of Request
        /// </summary>
        public Int64 Version { get { return m_version; } }

        /// <summary>
        /// Id of Request
        /// </summary>
        public Guid Id { get { return m_id; } }
    }
}
