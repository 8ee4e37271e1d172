/*
 * Gathers the totals of a recording and writes them as the package's record summary part. Request
 * classes are held by their id, so every recorded request with the same id shares one RequestClass
 * instance, and that instance's own counters grow. IncrementExecutionCount adds to the totals over
 * all requests. WriteToPackage then writes a RecordSummary element with the overall Executions and
 * ExecTime, one RequestClass element per held class, and a RecordingStopped element only when
 * RecordingStoppedException was set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Connectivity.Request.Runtime.Util;

namespace Connectivity.Request.Runtime.Serialization
{
    /// <summary>
    /// Counts the recorded requests, in all and by request class, and keeps the exception that
    /// stopped the recording.
    /// </summary>
    internal class RecordSummary
    {
        private Dictionary<Guid, RequestClass> m_requestClasses = new Dictionary<Guid, RequestClass>();
        private long m_executions;
        private TimeSpan m_executionTime;

        public Exception RecordingStoppedException { get; set; }

        /// <summary>
        /// The class already held under the same id, else the given one, now held.
        /// </summary>
        public RequestClass GetOrAddRequestClass(RequestClass reqClass)
        {
            RequestClass held;
            // Callers must go on with the returned instance, not the one they passed in. Otherwise
            // a repeated class would count its executions on an object that is never written.
            if (m_requestClasses.TryGetValue(reqClass.Id, out held)) { return held; }

            m_requestClasses.Add(reqClass.Id, reqClass);
            return reqClass;
        }

        public void IncrementExecutionCount(TimeSpan executionTime)
        {
            m_executions++;
            // For example, runs of 0.5 s and 1 s give Executions "2" and ExecTime
            // "00:00:01.5000000" in the summary.
            m_executionTime += executionTime;
        }

        public void WriteToPackage(RequestPackage package)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (Stream stream = package.RecordSummaryStream)
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("RecordSummary");
                writer.WriteAttributeString("Executions", m_executions.ToString());
                writer.WriteAttributeString("ExecTime", m_executionTime.ToString());
                foreach (RequestClass reqClass in m_requestClasses.Values)
                {
                    writer.WriteStartElement("RequestClass");
                    writer.WriteAttributeString("Id", reqClass.Id.ToString());
                    writer.WriteAttributeString("Name", reqClass.Name);
                    writer.WriteAttributeString("RequestId", reqClass.RequestId.ToString());
                    writer.WriteAttributeString("Executions", reqClass.Executions.ToString());
                    writer.WriteAttributeString("ExecTime", reqClass.ExecutionTime.ToString());
                    writer.WriteEndElement();
                }
                if (RecordingStoppedException != null)
                {
                    writer.WriteStartElement("RecordingStopped");
                    writer.WriteAttributeString("ExMsg", RecordingStoppedException.RequestXmlMessage());
                    writer.WriteAttributeString("ExType", RecordingStoppedException.RequestXmlType());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
