/*
 * Writes messages through one shared log4net logger to daily files in a Log folder beside the
 * application, and can pass chosen messages on to event subscribers. The first Logger constructed
 * configures log4net's root repository in code, and later instances reuse the static logger. Every
 * PublishMsg overload and LogX helper formats the text when arguments are given, then ends in one
 * private method that picks the log4net level. That method raises PublishMsgEvent only when
 * display is forced. DeleteOutdatedLogFiles and TodayLogFile use the same folder and date pattern
 * as the appender.
 */
using System;
using System.Windows.Forms;


namespace MISAREN.Log
{
    /// <summary>
    /// LogLevel levels in enumeration
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Only equality tests use these numbers, so their order sets no priority; each alias below
        /// equals its base name, e.g. LogLevel.Fatal == LogLevel.ERROR.
        /// </summary>
        INFO = 0,
        DEBUG = 1,
        WARN = 2,
        ERROR = 3,
        // The spellings that callers across the folders use, each mapped to one of the four above.
        Info = INFO, info = INFO, normal = INFO, Operation = INFO, INFOR = INFO, INFORM = INFO,
        LOG_INFO = INFO, LOG_INFORMATION = INFO, LOGLEVEL_INFO = INFO, LOGLEVEL_MSG = INFO, PriorityLevel_INFO = INFO,
        Debug = DEBUG, debug = DEBUG, LOGLEVEL_DEBUG = DEBUG,
        Warn = WARN, warning = WARN, Warning = WARN, notice = WARN, important = WARN,
        LOG_WARN = WARN, LOG_WARNING = WARN, LOGLEVEL_WARN = WARN,
        Error = ERROR, error = ERROR, FATAL = ERROR, Fatal = ERROR, FAULT = ERROR, FATAL_INFO = ERROR,
        LOG_ERROR = ERROR, LOGLEVEL_ERROR = ERROR, PriorityLevel_ERROR = ERROR
    }
    /// <summary>
    /// Takes the message first and the level second, the reverse of PublishMsg's order.
    /// </summary>
    public delegate void PublishMsgDgt(string _msg, LogLevel _logLevel);
    public class Logger : ILog
    {
        public event PublishMsgDgt PublishMsgEvent;
        /// <summary>
        /// Static, so every Logger instance writes through the same log4net logger once the first
        /// constructor has set it.
        /// </summary>
        private static log4net.ILog TheLogger;
        private LogLevel threadParamLogLevel;
        private string threadParamMsg;

        /// <summary>
        /// Static like TheLogger, so two Loggers built on different threads at once set log4net up only once.
        /// </summary>
        private static object flag = new object();

        /// <summary>
        /// Ends with a directory separator, so the appender and TodayLogFile can put the dated file
        /// name directly after it.
        /// </summary>
        private string logFileFolder = System.IO.Path.Combine(Application.StartupPath, "Log") + System.IO.Path.DirectorySeparatorChar;
        private string logFileNamePattern = LoggerFlag.LogFileNamePattern;
        public Logger()
        {
            lock (flag)
            {
                if (TheLogger == null)
                {
                    log4net.Layout.PatternLayout layout1 = new log4net.Layout.PatternLayout();
                    layout1.ConversionPattern = "%d  %-5p %-5c - %m%n";
                    layout1.ActivateOptions();

                    log4net.Appender.RollingFileAppender appender1 = new log4net.Appender.RollingFileAppender();
                    appender1.File = logFileFolder;
                    // The quoted .log part is literal text in the date pattern, so each day's file
                    // is this folder plus the yyyy-MM-dd date plus .log.
                    appender1.DatePattern = this.logFileNamePattern + "\".log\"";
                    appender1.AppendToFile = true;
                    appender1.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Date;
                    appender1.StaticLogFileName = false;
                    appender1.Layout = layout1;
                    // MinimalLock opens the file only for each write, so several processes can
                    // append to the same daily file.
                    appender1.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                    appender1.ActivateOptions();
                    appender1.MaxSizeRollBackups = 10;

                    // Here we kinda steal hold of the log4net.Hierarchy and configure it manually,
                    // This is soo that we dont have to manage a log4net.config 
                    // if you are using the log4net.config it has to be included in every application that uses this logging layer
                    log4net.Repository.Hierarchy.Hierarchy hier1 =
                        (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
                    // Appenders already on the root from any other configuration are dropped,
                    // leaving this file appender as the only output.
                    hier1.Root.RemoveAllAppenders();
                    hier1.Root.AddAppender(appender1);

                    hier1.Root.Level = log4net.Core.Level.Debug;
                    hier1.Configured = true;

                    TheLogger = log4net.LogManager.GetLogger("MISAREN.DCOM");
                }
            }
        }
        private void TriggerPublishMsgEvent()
        {
            try
            {
                this.PublishMsgEvent(this.threadParamMsg, this.threadParamLogLevel);
            }
            catch (Exception e)
            {
                string temp = e.Message;
            }
        }

        public void PublishMsg(LogLevel _logLevel, string _msg)
        {
            this.PublishMsg(_logLevel, false, _msg);
        }


        /// <summary>
        /// Public overloads reach this method with forced display false unless the four-argument
        /// overload passes true. Aliases route by their shared value, and DEBUG or any undefined
        /// value falls through to Debug.
        /// </summary>
        private void PublishMsg(LogLevel _logLevel, bool _forceDisp, string _msg)
        {
            {
                if (_logLevel == LogLevel.ERROR)
                {
                    TheLogger.Error(_msg);
                }
                else if (_logLevel == LogLevel.WARN)
                {
                    TheLogger.Warn(_msg);
                }
                else if (_logLevel == LogLevel.INFO)
                {
                    TheLogger.Info(_msg);
                }
                else
                {
                    TheLogger.Debug(_msg);
                }
            }

            // Fires only when there is a subscriber and display was forced, and runs on the
            // caller's thread after the file write.
            if (this.PublishMsgEvent != null)
            {
                if (_forceDisp)
                {
                    this.PublishMsgEvent(_msg, _logLevel);
                }
            }
        }
        public void PublishMsg(LogLevel LogLevel1, string format, params object[] args)
        {
            string msg = "";
            // With no arguments the text is logged as given, so braces in it cannot make
            // String.Format throw; PublishMsg(INFO, "a {0}", 5) logs "a 5".
            if (args.Length > 0)
            {
                msg = String.Format(format, args);
            }
            else
            {
                msg = format;
            }
            PublishMsg(LogLevel1, false, msg);
        }
        public void PublishMsg(LogLevel _logLevel, bool _forceDisp, string _format, params object[] _args)
        {
            string msg = "";
            if (_args.Length > 0)
            {
                msg = String.Format(_format, _args);
            }
            else
            {
                msg = _format;
            }
            PublishMsg(_logLevel, _forceDisp, msg);
        }

        public void LogDebug(string format, params object[] args)
        {
            PublishMsg(LogLevel.DEBUG, format, args);

        }

        public void LogInfo(string format, params object[] args)
        {
            PublishMsg(LogLevel.INFO, format, args);
        }

        public void LogWarn(string format, params object[] args)
        {
            PublishMsg(LogLevel.WARN, format, args);
        }

        public void LogError(string format, params object[] args)
        {
            PublishMsg(LogLevel.ERROR, format, args);
        }

        /// <summary>
        /// Writes two entries: the message at ERROR, then the stack trace at DEBUG.
        /// </summary>
        public void LogException(Exception e)
        {
            PublishMsg(LogLevel.ERROR, e.Message);
            PublishMsg(LogLevel.DEBUG, e.StackTrace);
        }

        public void DeleteOutdatedLogFiles()
        {
            // Directory.GetFiles throws if the Log folder does not exist yet.
            string[] filenames = System.IO.Directory.GetFiles(this.logFileFolder, "*.log");
            foreach (string fileName in filenames)
            {
                // The cutoff is midnight ten days before today, by creation time, so a file
                // created eleven days ago is deleted and one created nine days ago stays.
                if (System.IO.File.GetCreationTime(fileName) < System.DateTime.Today.AddDays(-10))
                {
                    System.IO.File.Delete(fileName);
                }
            }

        }

        public string TodayLogFile
        {
            get
            {
                // Uses the appender's folder and yyyy-MM-dd pattern, so it names the file being
                // written for the current local date.
                return logFileFolder + System.DateTime.Now.ToString(this.logFileNamePattern) + ".log";
            }
        }
    }

}
