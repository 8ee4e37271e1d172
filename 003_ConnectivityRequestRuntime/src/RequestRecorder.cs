using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Connectivity.Request.Runtime.Serialization;
using Connectivity.Request.Runtime.Util;
using System.Diagnostics;
using Connectivity.Request.Runtime.Services;
using System.IO;
using Connectivity.Request.Runtime.Threading;
using System.Threading;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    ///     Record the request execution.
    /// </summary>
    /// <remarks>
    ///     This class records the request execution and associates it with a
    ///     RequestClass. The RequestClass is based upon the RequestAssign, URN,
    ///     Arguments, and the request itself. Since the request itself can be
    ///     constructed dynamically, the request is serialized through reflection
    ///     and added to the class.
    ///     
    ///     These are the guidelines in which a request is classified:
    ///     
    ///     + For RequestUrn types, the classification is determined by the URN alone.
    ///     + For RequestAssign types, the classification is by the class name of the request.
    ///     + For all types, the request arguments are serialize and create a new classification.
    ///     + For the request itself, it is serialize at a child of the request, but does not
    ///       affect request classification.
    /// </remarks>
    public class RequestRecorder : RequestExecutorNotification
    {
        private RequestRuntime m_runtime;
        private RequestPackage m_package;
        private Stream m_recordingStream;
        private RecordSummary m_recordedRequests;
        private RequestExecutor m_executor;
        private Boolean m_isForRebaseline;
        private string m_requestRecordingPath = string.Empty;
        private long m_numRequests;
        private Boolean m_recordingEnabled = true;
        private JobQueue m_IOJobs;
        private ScriptEventArgs m_scriptContext;
        private List<RequestRecorderLock> m_recorderLocks = new List<RequestRecorderLock>();
        private ReaderWriterLockSlim m_recorderLockSlim = new ReaderWriterLockSlim();
        private bool m_recordingClosed;

        private const string REQUESTS_START_ELEMENT = "<Requests>";
        private const string REQUESTS_END_ELEMENT = "</Requests>";
        private const string IS_RECORD_LOCKED = "IsRecordLocked";

        

        /// <summary>
        /// Creates the package right away and fires the script-begin event; the executor is built
        /// here with this recorder as its notification.
        /// </summary>
        internal RequestRecorder(RequestRuntime runtime, RuntimeServiceManager serviceManager, string requestRecordingPath, Boolean isForRebaseline)
        {
            m_requestRecordingPath = requestRecordingPath;
            m_runtime = runtime;
            m_package = RequestPackage.Create(requestRecordingPath);
            m_recordingStream = m_package.RecordingStream;
            m_recordedRequests = new RecordSummary();
            m_IOJobs = new JobQueue();
            m_scriptContext = new ScriptEventArgs(ScriptType.Record, requestRecordingPath);
            m_executor = new RequestExecutor(m_runtime, serviceManager, this);
            m_isForRebaseline = isForRebaseline;
            Properties = new RuntimeProperties();
            m_runtime.FireScriptBeginEvent(m_scriptContext);
        }

        public string RecordingPath { get { return m_requestRecordingPath; } }

        public RequestExecutor RequestExecutor { get { return m_executor; } }

        public RuntimeProperties Properties { get; internal set; }

        public void SetProperties(RuntimeProperties props) 
        { 
            // The manifest is rewritten at once, so new properties reach the package before Close.
            Properties = props; 
            WriteManifest(); 
        }

        public Boolean RecordingEnabled 
        { 
            get{ return m_recordingEnabled;} 
            
            private set{ m_recordingEnabled = value;}
        }


        private void WriteManifest()
        {
            //Fix for CTI-21008.
            if (m_package == null)
                 throw new Exception("Record script does not exist.");

            // Reopens a closed package only for this write and restores its closed state
            // afterwards.
            Boolean openWhenDone = m_package.IsOpen;
            if (!openWhenDone) { m_package = RequestPackage.Open(m_package.Path); }

            try
            {
                // Stores the number of requests recorded so far; Close writes it again with the
                // final count.
                Properties.AddInternalProperty("Manifest.RequestExecutions", m_numRequests.ToString());
                new Manifest(Properties).WriteToPackage(m_package);
            }
            finally
            {
                if (!openWhenDone) { m_package.Close(); }
            }
        }

        /// <summary>
        ///     Add a stream to the recording archive.
        /// </summary>
        /// <param name="relPath">Package path.</param>
        /// <param name="contentType">Content type as defined in: http://www.rfc-base.org/rfc-1425.html </param>
        /// <returns>Stream to be used for writing data.</returns>
        public Stream AddStream(string relPath, string contentType)
        {
            //Fix for CTI-21008.
            if (m_package == null)
                throw new Exception("Record script does not exist.");
            
            // A closed package is reopened and stays open after this call.
            if (!m_package.IsOpen) { m_package = RequestPackage.Open(m_package.Path); }
            
            // Create a new package for the new stream. It is open for writing.
            return m_package.GetNewStream(relPath, contentType, true);
        }

        /// <summary>
        /// A second call only closes the package if it is open again; the summary and end event are
        /// never repeated.
        /// </summary>
        public void Close()
        {
            //Used to prevent final close called twice by Interpreter.
            if(m_recordingClosed)
            {
                //Package needs to be close because PreadExit callback causes files to be unlocked.
                if (m_package != null && m_package.IsOpen)
                {
                    m_package.Close();
                }
                return;
            }

            m_recordingClosed = true;

            // Pending record jobs must drain before the closing tag and summary, or their data
            // would land after them.
            m_IOJobs.Shutdown();
            WriteManifest();
            // Without a recorded request the opening tag was never written.
            if (m_numRequests == 0) { WriteToRecordingStream(REQUESTS_START_ELEMENT + Environment.NewLine); }
            WriteToRecordingStream(REQUESTS_END_ELEMENT);
            m_recordingStream.Close();

            // The summary is written only after the recording stream is closed.
            m_recordedRequests.WriteToPackage(m_package);
            m_package.Close();

            m_runtime.FireScriptEndEvent(m_scriptContext);
        }

        /// <summary>
        ///     This method will attempt to delete the recorded package.
        /// </summary>
        /// <param name="throwOnError">
        ///     If set to true, this method will throw an exception in the event
        ///     of a physical file exception. Otherwise, false will be returned.
        /// </param>
        /// <returns>
        ///     True will be returned, if the package was successfully deleted.
        ///     Otherwise, false will be returned.
        /// </returns>
        public Boolean Delete(Boolean throwOnError)
        {
            Boolean blnReturnValue = false;

            try
            {
                // An open package is never deleted; this returns false instead.
                if (m_package != null && !m_package.IsOpen)
                {
                    System.IO.File.Delete(m_package.Path);

                    blnReturnValue = true;
                }
            }
            catch
            {
                if (throwOnError) throw;
            }

            return blnReturnValue;
        }

        internal void Record(RequestContext rc, IRequest req)
        {
            // The opening tag is written synchronously on the first request, while the records
            // follow on the IO queue.
            if (m_numRequests == 0) { WriteToRecordingStream(REQUESTS_START_ELEMENT + Environment.NewLine); }
            
            m_numRequests++;

            XmlWriterSettings writerSettings = new XmlWriterSettings();

            writerSettings.OmitXmlDeclaration = true;
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            writerSettings.Indent = true;

            StringBuilder xmlOutput = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xmlOutput, writerSettings))
            {
                RequestSerializer serializer = new RequestSerializer();
                serializer.Serialize(rc, req, writer);
            }

                // Snapshots timing and warning now, before the context can change, for the queued
                // job.
                RequestExecution requestExecution = new RequestExecution(rc);

                // The file write and summary update run on the job queue, in submission order.
                m_IOJobs.Submit(new RequestRecordJob(this, xmlOutput, requestExecution));
        }

        /// <summary>
        /// Appends one serialized request to the stream and adds its time to its class and to the
        /// summary totals.
        /// </summary>
        private class RequestRecordJob : Job
        {
            private RequestRecorder m_reqRecorder;
            private StringBuilder m_reqRecordingData;
            private RequestExecution m_reqExecution;

            public RequestRecordJob(RequestRecorder reqRecorder, StringBuilder reqRecData, RequestExecution reqExecution)
                : base(null, null)
            {
                m_reqRecorder = reqRecorder;
                m_reqRecordingData = reqRecData;
                m_reqExecution = reqExecution;
            }

            protected override void OnExecute(Job.JobPercentCompleteHandler percentComplete)
            {
                // Uses the system default ANSI encoding, the same as the tag writes.
                Byte[] newRecord = Encoding.Default.GetBytes(m_reqRecordingData.ToString() + Environment.NewLine);
                m_reqRecorder.m_recordingStream.Write(newRecord, 0, newRecord.Length);

                RequestClass requestClass = m_reqRecorder.m_recordedRequests.GetOrAddRequestClass(m_reqExecution.RequestClass);

                requestClass.IncrementInstanceExecution(m_reqExecution.ExecutionTime);

                m_reqRecorder.m_recordedRequests.IncrementExecutionCount(m_reqExecution.ExecutionTime);
            }

        }

        internal override ScriptEventArgs ScriptEventArgs { get { return m_scriptContext; } }

        internal override bool PreRequestExecution(RequestContext rc, IRequest req)
        {
            // In rebaseline mode requests are recorded but never executed.
            bool bPreExec = !m_isForRebaseline;

            if (!this.RecordingEnabled) 
            { 
                return bPreExec; 
            }            

            // The lock state is captured per request, so a lock taken or released mid-execution
            // does not change whether this request is recorded.
            Boolean blnIsRecordLocked = IsRequestRecordingLocked();
            rc.SetProperty(IS_RECORD_LOCKED, blnIsRecordLocked);

            if ( ! blnIsRecordLocked )
            {
                //Validate that all input data can be read to record the request.
                try
                {
                    RequestSerializer serializer = new RequestSerializer();
                    // Input data is serialized before execution, so a request that cannot be
                    // recorded fails before it runs.
                    string writeInputData = serializer.GetWriteInputData(rc, req);
                    rc.SetProperty(RequestSerializer.WRITE_INPUT_DATA, writeInputData);
                }
                catch (Exception ex)
                {
                    rc.RequestInstance.InputDataException = new RequestRuntimeException(
                         "Writing input data for request failed.", ex,
                         rc.RequestArgs, RequestRuntimeExceptionEnum.WriteRequestInputXML);

                    // The stored exception stays on the instance, and the rethrow stops recording
                    // through ExceptionOccurred.
                    throw;
                }
            }

            return bPreExec;
        }

        internal override void PostRequestExecution(RequestContext rc, IRequest req, ref RequestResultEventArgs reqResultEventArgs)
        {
            if (!this.RecordingEnabled) { return; }

            Boolean blnIsRecordLocked = (Boolean)rc.GetProperty(IS_RECORD_LOCKED);

            if (!blnIsRecordLocked) 
            {
                this.Record(rc, req);

                //If there is an TODAO exception but execution exception, re-throw the TODAO exception back to client.
                if (rc.RequestInstance.TopMostException() != null && rc.RequestInstance.ExecutionException == null)
                    throw rc.RequestInstance.TopMostException();
            }
        }

        internal override void ExceptionOccurred(Exception ex, bool isRequestExecutionException)
        {
            if (!this.RecordingEnabled) { return; }

            // Any failure outside request execution turns recording off for good; the exception is
            // kept in the summary.
            if (ex != null && !isRequestExecutionException)
            {
                this.RecordingEnabled = false;
                if (ex is RequestRuntimeException)
                {
                    ((RequestRuntimeException)ex).IsRecording = true;
                }
                m_recordedRequests.RecordingStoppedException = ex;                
            }
        }

        internal override void ExecutorClose()
        {
            this.Close();
        }

        public RequestRecorderLock CreateRecorderLock()
        {
            RequestRecorderLock recLock = new RequestRecorderLock(this);
            // Locks are reference-counted by list size; each lock must be released once to resume
            // recording.
            m_recorderLockSlim.EnterWriteLock();
            try
            {
                m_recorderLocks.Add(recLock);
            }
            finally
            {
                m_recorderLockSlim.ExitWriteLock();
            }
            return recLock;
        }


        public Boolean ReleaseRecorderLock(RequestRecorderLock recorderlock)
        {
            if (recorderlock == null) { return false; }
            m_recorderLockSlim.EnterWriteLock();
            try
            {
                // Returns false when the lock was already released, so double disposal is
                // harmless.
                return m_recorderLocks.Remove(recorderlock);
            }
            finally
            {
                m_recorderLockSlim.ExitWriteLock();
            }
        }

        public Boolean IsRequestRecordingLocked()
        {
            m_recorderLockSlim.EnterReadLock();
            try
            {
                return (m_recorderLocks.Count > 0);
            }
            finally
            {
                m_recorderLockSlim.ExitReadLock();
            }
        }

        private void WriteToRecordingStream(string dataStr)
        {
            Byte[] newRecord = Encoding.Default.GetBytes(dataStr);
            m_recordingStream.Write(newRecord, 0, newRecord.Length);
        }
    }

    #region RequestRecorderLock Class
    /// <summary>
    /// Pauses recording while any instance is undisposed; the stack trace records where it was
    /// created.
    /// </summary>
    public class RequestRecorderLock : IDisposable
    {
        private RequestRecorder m_reqRecorder;
        private Guid m_id = Guid.NewGuid();
        private StackTrace m_stackTrace;

        internal RequestRecorderLock(RequestRecorder reqRecorder)
        {
            m_reqRecorder = reqRecorder;
            m_stackTrace = new StackTrace();
        }

        public void Dispose()
        {
            m_reqRecorder.ReleaseRecorderLock(this);
        }

        public override bool Equals(object obj)
        {
            RequestRecorderLock recLock = obj as RequestRecorderLock;

            if (recLock == null) { return false; }

            // Equality is by a random id, so List.Remove finds exactly this lock.
            return m_id == recLock.m_id;
        }

        public override int GetHashCode()
        {
            return m_id.GetHashCode();
        }
    }
    #endregion
}
