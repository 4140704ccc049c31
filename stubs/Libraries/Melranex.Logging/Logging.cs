// Stand-in for the maker's Melranex.Logging library: the members the tool calls, handing on to NLog.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Melranex.Logging.Abstractions;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;

namespace Melranex.Logging.Abstractions
{
    public interface ILog
    {
        void Info(string message);

        void Error(string message, Exception exception);
    }
}

namespace Melranex.Logging
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public static class LogProvider
    {
        /// <summary>
        /// Returns a logger named after the class that calls this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetCurrentClassLogger() =>
            new NLogLog(LogManager.GetLogger(new StackFrame(1).GetMethod().DeclaringType!.FullName));

        private class NLogLog : ILog
        {
            private readonly Logger _logger;

            public NLogLog(Logger logger) => _logger = logger;

            public void Info(string message) => _logger.Info(message);

            public void Error(string message, Exception exception) => _logger.Error(exception, message);
        }
    }

    public class LogRule
    {
        public LogRule(string loggerNameSearchPattern, LogLevel logLevel, string logFilePath, bool includeEventProperties, bool async)
        {
            LoggerNameSearchPattern = loggerNameSearchPattern;
            LogLevel = logLevel;
            LogFilePath = logFilePath;
            IncludeEventProperties = includeEventProperties;
            Async = async;
        }

        public string LoggerNameSearchPattern { get; }

        public LogLevel LogLevel { get; }

        public string LogFilePath { get; }

        public bool IncludeEventProperties { get; }

        public bool Async { get; }
    }

    public class LogConfigBuilder
    {
        private const string Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}";

        private readonly LoggingConfiguration _configuration = new();

        /// <summary>
        /// Writes what the rule matches to the file at its path.
        /// </summary>
        public LogConfigBuilder AddRule(LogRule logRule) => Add(
            new FileTarget("file" + _configuration.LoggingRules.Count)
            {
                FileName = logRule.LogFilePath,
                Layout = logRule.IncludeEventProperties ? Layout + " ${all-event-properties}" : Layout
            },
            logRule);

        /// <summary>
        /// Hands each event that the rule matches to the method.
        /// </summary>
        public LogConfigBuilder AddMethodCallRule(string targetName, Action<LogEventInfo, object[]> methodCall, LogRule logRule) =>
            Add(new MethodCallTarget(targetName, methodCall), logRule);

        public void Build() => LogManager.Configuration = _configuration;

        private LogConfigBuilder Add(Target target, LogRule logRule)
        {
            _configuration.AddRule(
                NLog.LogLevel.FromOrdinal((int)logRule.LogLevel),
                NLog.LogLevel.Fatal,
                logRule.Async ? new AsyncTargetWrapper(target) : target,
                logRule.LoggerNameSearchPattern);
            return this;
        }
    }
}
