using System;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;

namespace Connect.Logging
{
    /// <summary>
    /// Static wrapper over one log4net logger named after the entry assembly. The name is read once
    /// when the type initializes, so every message from the process goes to that same logger.
    /// </summary>
    public class Logger
    {
        /// <summary>
        ///     Custom logger using log4net shared dll
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(Assembly.GetEntryAssembly().GetName().Name);

        /// <summary>
        ///     To get the Logger file path
        /// </summary>
        public static string FilePath
        {
            // The repository is cast to Hierarchy and the root is asked for an appender named
            // "RollingFileAppender". The as-cast gives null for any other repository type, and
            // GetAppender gives null when no appender has that name, so the following member
            // access then throws NullReferenceException. The direct cast throws
            // InvalidCastException if that name belongs to another appender type.
            get
            {
                //get a reference to the repository
                var hierarchy = m_log.Logger.Repository as Hierarchy;

                //get the reference to the RollingFileAppender with name="RollingFileAppender"
                var rollingFileAppender = (RollingFileAppender) hierarchy.Root.GetAppender("RollingFileAppender");

                // Returns the path from the appender's File property, so it reflects the current
                // configuration rather than a value stored here.
                return rollingFileAppender.File;
            }
        }

        /// <summary>
        ///     Write the log whenever the Debug method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        public static void Debug(object message)
        {
            // The level check lets a disabled level skip the call entirely. The same pattern is
            // repeated for each level below.
            if (m_log.IsDebugEnabled)
            {
                m_log.Debug(message);
            }
        }

        /// <summary>
        ///     Write the log whenever the Debug method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        /// <param name="ex">Exception to be logged</param>
        public static void Debug(object message, Exception ex)
        {
            if (m_log.IsDebugEnabled)
            {
                // The exception is passed separately, so log4net renders it with its stack trace
                // after the message instead of folding it into the message object.
                m_log.Debug(message, ex);
            }
        }

        /// <summary>
        ///     Write the log whenever the info method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        public static void Info(object message)
        {
            if (m_log.IsInfoEnabled)
            {
                m_log.Info(message);
            }
        }

        /// <summary>
        ///     Write the log whenever the info method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        /// <param name="ex">Exception to be logged</param>
        public static void Info(object message, Exception ex)
        {
            if (m_log.IsInfoEnabled)
            {
                m_log.Info(message, ex);
            }
        }

        /// <summary>
        ///     Write the log whenever the Warn method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        public static void Warn(object message)
        {
            if (m_log.IsWarnEnabled)
            {
                m_log.Warn(message);
            }
        }

        /// <summary>
        ///     Write the log whenever the Warn method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        /// <param name="ex">Exception to be logged</param>
        public static void Warn(object message, Exception ex)
        {
            if (m_log.IsWarnEnabled)
            {
                m_log.Warn(message, ex);
            }
        }

        /// <summary>
        ///     Write the log whenever the Error method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        public static void Error(object message)
        {
            if (m_log.IsErrorEnabled)
            {
                m_log.Error(message);
            }
        }

        /// <summary>
        ///     Write the log whenever the Error method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        /// <param name="ex">Exception to be logged</param>
        public static void Error(object message, Exception ex)
        {
            if (m_log.IsErrorEnabled)
            {
                m_log.Error(message, ex);
            }
        }

        /// <summary>
        ///     Write the log whenever the Fatal method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        public static void Fatal(object message)
        {
            if (m_log.IsFatalEnabled)
            {
                m_log.Fatal(message);
            }
        }

        /// <summary>
        ///     Write the log whenever the Fatal method is called
        /// </summary>
        /// <param name="message">Messages to be logged</param>
        /// <param name="ex">Exception to be logged</param>
        public static void Fatal(object message, Exception ex)
        {
            // Fatal is the highest level, so this check fails only when logging is configured off
            // or above Fatal.
            if (m_log.IsFatalEnabled)
            {
                m_log.Fatal(message, ex);
            }
        }
    }
}
