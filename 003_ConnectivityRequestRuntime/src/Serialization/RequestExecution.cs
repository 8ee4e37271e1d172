/*
 * Captures one finished request run from its RequestContext: the request's classification, its
 * measured execution time, the instance id from the request arguments and, for recorded instances,
 * a validation warning. ToXmlString writes these as a single RequestExec element, and equality and
 * hashing use only the instance id.
 */
using System;
using System.Text;
using System.Xml;

namespace Connectivity.Request.Runtime.Serialization
{
    internal class RequestExecution
    {
        private RequestClass m_reqClass;
        private TimeSpan m_execTime;
        private Guid m_instanceId;
        private string m_validationWarningMessage = string.Empty;

        public RequestExecution(RequestContext rc)
        {
            // The classification is built from the same context, so runs of the same kind share a
            // RequestClass Id in the XML.
            m_reqClass = new RequestClass(rc);
            m_execTime = rc.RequestInstance.ExecutionTime;
            m_instanceId = rc.RequestArgs.InstanceId;
            // Only a RecordedRequestInstance supplies a warning; otherwise the message stays empty
            // and no Warning element is written.
            RecordedRequestInstance recReqInst = rc.RequestInstance as RecordedRequestInstance;
            if (recReqInst != null)
            {
                m_validationWarningMessage = recReqInst.ValidationWarningMessage;
            }
        }

        public RequestClass RequestClass
        {
            get { return m_reqClass; }
        }

        public TimeSpan ExecutionTime
        {
            get { return m_execTime; }
        }

        public string ValidationWarningMessage
        {
            get { return m_validationWarningMessage; }
        }
        
        public string ToXmlString()
        {
            // Fragment conformance with no declaration gives a bare element that can sit inside a
            // larger document.
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.OmitXmlDeclaration = true;
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            writerSettings.Indent = true;

            StringBuilder xmlOutput = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xmlOutput, writerSettings))
            {
                writer.WriteStartElement("RequestExec");
                
                writer.WriteAttributeString("Id",
                    m_reqClass.Id.ToString());

                writer.WriteAttributeString("ExecTime",
                    m_execTime.ToString());
                writer.WriteAttributeString("InstId", m_instanceId.ToString());

                if (!string.IsNullOrEmpty(m_validationWarningMessage))
                {
                    writer.WriteStartElement("Warning");
                    // As CDATA, markup characters in the message are kept as they are instead of
                    // being escaped.
                    writer.WriteCData(m_validationWarningMessage);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            return xmlOutput.ToString();
        }


        /// <summary>
        /// Two captures of the same run compare equal even if their times or warnings differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            RequestExecution reqExecution = obj as RequestExecution;

            if (reqExecution == null) { return false; }

            return m_instanceId == reqExecution.m_instanceId;
        }

        public override int GetHashCode()
        {
            return m_instanceId.GetHashCode();
        }
    }
}
