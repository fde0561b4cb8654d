/*
 * Configures log4net once per user and offers static helpers that log through a logger named after
 * the caller's type. GetInstanceLog replaces all root appenders with a size-rolling file in that
 * user's log directory. SetLogNull clears the held instance so the next GetInstanceLog call
 * configures again.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Quasaren.Minedex.PPT.Helper.File;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.Logger { 
    class Log {
        private static Log log;

        private Log() {

        }

        private Log(String userId) {
            SetAppenderPath(userId);
        }

        /// <summary>
        /// Only the first call after start, or after SetLogNull, configures the appender. Later
        /// calls ignore userId and return the same instance.
        /// </summary>
        static public Log GetInstanceLog(String userId) {
            if (log == null) {
                log = new Log(userId);
            }
            return log;
        }

        static public void SetLogNull() {
            log = null;
        }

        static private void SetAppenderPath(String userId) {
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
            PatternLayout patternLayout = new PatternLayout(){ ConversionPattern = "%date [%thread] %level %logger - %message%newline" };
            patternLayout.ActivateOptions();
            var logDir = WorkspaceInitor.Instance().GetLogDir(userId);
            // The file name carries the configuration day as yyyy-MM-dd and stays fixed. Past 50MB
            // the file rolls by size, keeping at most five backups.
            RollingFileAppender roller = new RollingFileAppender() { AppendToFile=true, File=logDir + DateTime.Now.ToString("yyyy-MM-dd") + ".log", Layout= patternLayout, MaxSizeRollBackups=5, MaximumFileSize="50MB", RollingStyle = RollingFileAppender.RollingMode.Size, StaticLogFileName=true };
            roller.ActivateOptions();
            // Clearing first stops a second configuration from writing each line to two files.
            hierarchy.Root.RemoveAllAppenders();
            hierarchy.Root.AddAppender(roller);
            // With the root at Info, Debug calls are dropped unless a logger is given a lower
            // level.
            hierarchy.Root.Level = Level.Info;
            hierarchy.Configured = true;
        }

        static public ILog GetLog(Type type) {
            return LogManager.GetLogger(type);
        }

        static public void Error(Type type, String message) {
            GetLog(type).Error(message);
        }

        static public void Info(Type type, String message) {
            GetLog(type).Info(message);
        }
        static public void Debug(Type type, String message)
        {
            GetLog(type).Debug(message);
        }
        static public void Warn(Type type, String message) {
            GetLog(type).Warn(message);
        }
    }
}
