/*
 * Sets up log4net file logging for the assembly from a path given at runtime.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace BicaRaCom.Utils
{
    public static class Utilities
    {
        internal static void InitLogging(string filePath)
        {
            // A null, empty or whitespace path returns early, so no file appender is added and
            // log4net is left unconfigured here.
            if (String.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();

            var layout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level %logger - %message%newline"
            };
            layout.ActivateOptions();

            // Appends to one fixed file name and, once that file reaches 10MB, rolls it into at
            // most five numbered backups.
            var appender = new RollingFileAppender
            {
                AppendToFile = true,
                File = filePath,
                Layout = layout,
                MaxSizeRollBackups = 5,
                MaximumFileSize = "10MB",
                RollingStyle = RollingFileAppender.RollingMode.Size,
                StaticLogFileName = true
            };
            appender.ActivateOptions();
            hierarchy.Root.AddAppender(appender);
            // The root level All lets every logger's messages through, debug included.
            hierarchy.Root.Level = Level.All;
            hierarchy.Configured = true;
            log.Debug("InitLogging() - Logging has been initialized");
        }

        private static readonly ILog log =
            LogManager.GetLogger(typeof(Utilities));
    }
}
