using System;
using Connectivity.Request.Runtime.Attributes;

namespace Connectivity.Request.Runtime.Serialization
{
    /// <summary>
    /// Immutable name, version and id that identify a request type in a recording.
    /// </summary>
    public class RequestHeader
    {
        #region Data Members
        private String m_name;
        private Int64 m_version;
        private Guid m_id;
        #endregion

        #region Constructors

        /// <summary>
        /// Construct a RequestHeader from the given values.
        /// Used when deserializing request data.
        /// </summary>
        public RequestHeader(String name, Int64 version, Guid id)
        {
            m_name = name;
            m_version = version;
            m_id = id;
        }

        /// <summary>
        /// Construct a header on the give RequestAttribute.
        /// </summary>
        public RequestHeader(RequestAttribute reqAttr)
        {
            m_name = reqAttr.Name;
            m_version = reqAttr.Version;
            m_id = reqAttr.Id;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Name of Request
        /// </summary>
        public string Name { get { return m_name; } }

        /// <summary>
        /// Version of Request
        /// </summary>
        public Int64 Version { get { return m_version; } }

        /// <summary>
        /// Id of Request
        /// </summary>
        public Guid Id { get { return m_id; } }
        #endregion
    }
}
