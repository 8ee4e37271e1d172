using System;

namespace Connectivity.Request.Runtime.Threading
{
    /// <summary>
    ///     Represents a unit of work
    /// </summary>
    public abstract class Job
    {
        private JobCompletedHandler m_jobCompleted = null;
        private JobPercentCompleteHandler m_jobPercentCompleted = null;

        /// <summary>
        ///     Represents the method that will handle the Completed event of a Job. 
        /// </summary>
        public delegate void JobCompletedHandler();

        /// <summary>
        ///     Represents the method that will handle the PercentComplete event of a Job.
        /// </summary>
        /// <param name="percentage"></param>
        public delegate void JobPercentCompleteHandler(int percentage);

        /// <summary>
        ///     Represents the unit of work the job will perform.
        /// </summary>
        /// <param name="percentComplete"></param>
        protected abstract void OnExecute(Job.JobPercentCompleteHandler percentComplete);

        /// <summary>
        ///     Creates an instance of a job
        /// </summary>
        /// <param name="completed">The JobCompletedHandler is invoked when this job completes.</param>
        /// <param name="percentComplete">The JobPercentCompleteHandler is the API method to invoke that the Job can use to give updates on its progress.</param>
        public Job(JobCompletedHandler completed, JobPercentCompleteHandler percentComplete)
        {
            m_jobCompleted = completed;
            m_jobPercentCompleted = percentComplete;
        }

        /// <summary>
        ///     This method will call the OnExecute method and if there's a JobCompletedHandler, it will be invoked.
        /// </summary>
        public void Execute()
        {
            // Completed runs only when OnExecute returns normally.
            try
            {
                this.OnExecute(m_jobPercentCompleted);

                if (m_jobCompleted != null)
                {
                    m_jobCompleted();
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }
        }

    }
}
