using System;
using System.Diagnostics;

namespace Connectivity.Request.Runtime.Serialization
{
    /// <summary>
    /// Flag values are powers of two so several compatibility states can be combined.
    /// </summary>
    [Flags]
    public enum CompatibilityEnum
    {
        Compatible = 1,
        DepricatedRequest = 2,
        ObsoleteRequest = 4,
        UnknownRequest = 8,
        ScriptError = 16
   }

    /// <summary>
    /// Per-run data of one request: identity, timing and the exceptions hit while reading input,
    /// executing and writing output.
    /// </summary>
    public class RequestInstance
    {
        #region Data Members
        private Stopwatch       m_stopwatch = new Stopwatch();
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for a new RequestInstance.
        /// </summary>
        public RequestInstance(Guid reqClassId)
        {
            ClassId = reqClassId;
            // Each instance gets a new Guid; a recorded instance overwrites it when read back.
            InstanceId = Guid.NewGuid();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Unique ClassId across instances of the same Request
        /// </summary>
        public Guid ClassId { get; private set; }

        /// <summary>
        /// The Unique InstanceId of this Request
        /// </summary>
        public Guid InstanceId { get; internal set; }
 
        #region Execution Data

        /// <summary>
        /// Execution start.
        /// </summary>
        internal void StartExecution()
        {
            m_stopwatch.Start();
        }

        /// <summary>
        /// Execution end.
        /// </summary>
        internal TimeSpan StopExecution()
        {
            m_stopwatch.Stop();
            return m_stopwatch.Elapsed;
        }

        /// <summary>
        /// Reads the stopwatch, so it keeps growing while execution is running and is zero if never
        /// started.
        /// </summary>
        public TimeSpan ExecutionTime { get { return m_stopwatch.Elapsed; } }

        public Exception ExecutionException { get; internal set; }

        #endregion

        #region Exceptions

        /// <summary>
        /// Input Exception was encountered - Usually because Validate() failed.
        /// </summary>
        public Exception InputDataException { get; internal set; }

        /// <summary>
        /// Output Exception was encountered - This would be unexpected.
        /// </summary>
        public Exception OutputDataException { get; internal set; }

        /// <summary>
        /// Priorities execution exceptions to write info about the last/most important first execution exception.
        /// </summary>
        internal Exception TopMostException()
        {
            Exception exception = null;

            if (InputDataException != null)
            {
                exception = InputDataException;
            }
            else if (ExecutionException != null)
            {
                exception = ExecutionException;
            }
            else if (OutputDataException != null)
            {
                exception = OutputDataException;
            }

            return exception;
        }

        #endregion
        #endregion

    }

    /// <summary>
    /// A recorded request that was de-serialized from record summary.
    /// Contains data like exceptions and expected execution time from the record summary.
    /// </summary>
    internal class RecordedRequestInstance : RequestInstance
    {
        public RecordedRequestInstance(Guid reqClassId)
            : base(reqClassId)
        {
            // Defaults of zero time and empty strings keep these non-null when the recording has
            // no exception attributes.
            RecordedExecutionTime = new TimeSpan();
            RecordedExecutionExceptionMessage = RecordedExecutionExceptionTypeStr = String.Empty ;
            ValidationWarningMessage = String.Empty;
        }

        public TimeSpan RecordedExecutionTime { get; set; }

        public String RecordedExecutionExceptionMessage { get; set; }

        public String RecordedExecutionExceptionTypeStr { get; set; }

        public String ValidationWarningMessage { get; set; }
    }
}
