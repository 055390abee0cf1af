/*
 * Checks that an error published through the shared logger lands in today's file under the
 * program's Log folder, named by the logger's pattern plus .log.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MISAREN.Log;
using Xunit;

namespace DCOM.Tests
{
    public class LogTests
    {
        [Fact]
        public void LoggerWritesTheDayFile()
        {
            ILog logger = ManageLogger.GetILog();
            string marker = "log-test-" + Guid.NewGuid();
            logger.PublishMsg(LogLevel.error, marker);
            string file = Path.Combine(Application.StartupPath, "Log", DateTime.Now.ToString(LoggerFlag.LogFileNamePattern) + ".log");
            Assert.Contains(marker, File.ReadAllText(file));
        }
    }
}
