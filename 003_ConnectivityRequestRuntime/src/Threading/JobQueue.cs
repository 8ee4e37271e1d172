using System;
using System.Collections.Concurrent;
using System.Threading;
using Connect.Logging;

namespace Connectivity.Request.Runtime.Threading
{
    /// <summary>
    ///     Runs the submitted jobs in order, one at a time, on one background thread.
    /// </summary>
    public class JobQueue
    {
        private BlockingCollection<Job> m_jobs = new BlockingCollection<Job>();
        private Thread m_thread;

        public JobQueue()
        {
            m_thread = new Thread(Run);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Submit(Job job)
        {
            m_jobs.Add(job);
        }

        /// <summary>
        ///     Takes no more jobs and waits until those submitted have run.
        /// </summary>
        public void Shutdown()
        {
            m_jobs.CompleteAdding();
            m_thread.Join();
        }

        private void Run()
        {
            foreach (Job job in m_jobs.GetConsumingEnumerable())
            {
                // A failed job is logged, and the jobs after it still run.
                try
                {
                    job.Execute();
                }
                catch (Exception ex)
                {
                    Logger.Error("Job failed.", ex);
                }
            }
        }
    }
}
