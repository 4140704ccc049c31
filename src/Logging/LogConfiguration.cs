using System;
using System.IO;
using Melranex.Logging;
using LorbeRel.DiagnosticsTool.ViewModels;
using Melranex.Logging.Abstractions;

namespace LorbeRel.DiagnosticsTool.Logging
{
    public class LogConfiguration
    {
        private readonly LogViewModel _logViewModel;

        public LogConfiguration(LogViewModel logViewModel)
        {
            _logViewModel = logViewModel;
        }

        public void CreateConfiguration()
        {
             new LogConfigBuilder()
                .AddRule(
                    new LogRule(
                        loggerNameSearchPattern: "*",
                        logLevel: GetLogLevel(),
                        logFilePath: GetDiagnosticsAppLogsPath(),
                        includeEventProperties: IsQaBuild(),
                        async: false))
                .AddMethodCallRule(
                    targetName: "viewModelTarget",
                    methodCall: (info, _) => _logViewModel.Log(info.Message, info.Level),
                    logRule: new LogRule(
                        loggerNameSearchPattern: "*",
                        logLevel: GetLogLevel(),
                        logFilePath: GetDiagnosticsAppLogsPath(),
                        includeEventProperties: false,
                        async: false))
                .Build();
        }

        private static LogLevel GetLogLevel()
        {
            if (IsQaBuild())
            {
                // Include trace logs so it is easily visible to QA.
                return LogLevel.Trace;
            }
            
            return LogLevel.Info;
        }

        private static string GetDiagnosticsAppLogsPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LorbeRel",
                "logs/diagnostics-${shortdate}.nwl");
        }
        
        private static bool IsQaBuild()
        {
            #if MELRANEX_QA_BUILD
                return true;
            #endif
            return false;
        }
    }
}
