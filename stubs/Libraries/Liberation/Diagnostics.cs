// Stand-in for the maker's Liberation.Diagnostics library: the members the tool calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using Microsoft.Win32;

namespace Liberation.Diagnostics.Core
{
    public class DiagnosticsSettings
    {
        public bool IncludeInstalledApps { get; set; }

        public string[] FoldersPaths { get; set; }

        public bool EnumerateSubFolders { get; set; }
    }
}

namespace Liberation.Diagnostics.Diagnostics
{
    public static class InstalledApplications
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Name and version of each application installed for the machine or the user.
        /// </summary>
        public static IEnumerable<string> List() =>
            new[] { Registry.LocalMachine, Registry.CurrentUser }
                .Select(root => root.OpenSubKey(UninstallKey))
                .Where(key => key != null)
                .SelectMany(key => key.GetSubKeyNames().Select(key.OpenSubKey))
                .Where(app => app?.GetValue("DisplayName") != null)
                .Select(app => $"{app.GetValue("DisplayName")} {app.GetValue("DisplayVersion")}".Trim());
    }
}

namespace Liberation.Diagnostics
{
    public class NetworkFlush
    {
        private static readonly (string FileName, string Arguments)[] Commands =
        {
            ("ipconfig", "/release"),
            ("ipconfig", "/renew"),
            ("ipconfig", "/flushdns"),
            ("netsh", "winsock reset"),
            ("netsh", "int ip reset")
        };

        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        /// <summary>
        /// Releases and renews the addresses, flushes DNS and resets Winsock and TCP/IP, logging
        /// what each command prints.
        /// </summary>
        public void Execute()
        {
            foreach (var (fileName, arguments) in Commands)
            {
                try
                {
                    _logger.Info(Command.Run(fileName, arguments));
                }
                catch (Win32Exception e)
                {
                    _logger.Error($"Failed to run {fileName} {arguments}", e);
                }
            }
        }
    }
}
