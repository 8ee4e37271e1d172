/*
 * Configures the entry assembly's log4net repository from an inline XML document with one rolling
 * file appender, logs through the static Logger, and then shuts the repository down so the file
 * can be read and checked. Each test resets the configuration first, so the two tests share no
 * appenders or levels. The root level decides which Logger calls reach the file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Connect.Logging;
using log4net;
using log4net.Config;
using Xunit;

namespace Connect.Tests
{
    /// <summary>
    /// Logger writes through the log4net repository that a caller configures.
    /// </summary>
    public class LoggingTests
    {
        private static string ConfigureRollingFile(string level)
        {
            // A new file name on each call keeps one test's lines out of the other's file, since
            // the appender appends to an existing file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(
                "<log4net><appender name=\"RollingFileAppender\" type=\"log4net.Appender.RollingFileAppender\">" +
                "<file value=\"" + file + "\" /><appendToFile value=\"true\" />" +
                "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%level %message%newline\" /></layout>" +
                "</appender><root><level value=\"" + level + "\" /><appender-ref ref=\"RollingFileAppender\" /></root></log4net>");
            var repository = LogManager.GetRepository(Assembly.GetEntryAssembly());
            // Resetting drops the appenders left by an earlier test before the new ones are added.
            repository.ResetConfiguration();
            XmlConfigurator.Configure(repository, doc.DocumentElement);
            return file;
        }

        private static string CloseAndRead(string file)
        {
            // Shutdown closes the appenders, so the text is written out and the file is no longer
            // held open when it is read.
            LogManager.GetRepository(Assembly.GetEntryAssembly()).Shutdown();
            return File.ReadAllText(file);
        }

        [Fact]
        public void WritesEachLevelIntoTheRollingFileThatFilePathNames()
        {
            string file = ConfigureRollingFile("ALL");
            // Logger.FilePath is expected to report the file of the configured rolling appender.
            Assert.Equal(file, Logger.FilePath);

            Logger.Debug("d1");
            Logger.Info("i1");
            Logger.Warn("w1");
            Logger.Error("e1", new InvalidOperationException("boom"));
            Logger.Fatal("f1");

            string text = CloseAndRead(file);
            Assert.Contains("DEBUG d1", text);
            Assert.Contains("INFO i1", text);
            Assert.Contains("WARN w1", text);
            Assert.Contains("ERROR e1", text);
            // The text "boom" comes from the exception passed to Error, not from the message,
            // because the pattern has only level and message.
            Assert.Contains("boom", text);
            Assert.Contains("FATAL f1", text);
        }

        [Fact]
        public void LevelThatIsOffWritesNothing()
        {
            string file = ConfigureRollingFile("WARN");

            Logger.Debug("quiet");
            // With the root at WARN, Debug and Info write nothing, and the text of the exception
            // passed to Info must not appear either.
            Logger.Info("quiet", new Exception("quiet"));
            Logger.Warn("loud");

            string text = CloseAndRead(file);
            Assert.DoesNotContain("quiet", text);
            Assert.Contains("WARN loud", text);
        }
    }
}
