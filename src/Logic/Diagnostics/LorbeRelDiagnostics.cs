/*
 * Builds a diagnostics zip from three groups of files: files matching LogPatterns in the folders
 * the settings name, every top-level file of the app, service, updater and local data folders, and
 * matching log files in the user and system temp folders. The paths are made absolute and
 * de-duplicated, then each file is copied into a new timestamped zip in the diagnostics folder,
 * optionally followed by a list of installed applications. The file list is lazy, so folders are
 * searched only while the zip is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Liberation.Diagnostics.Core;
using Liberation.Diagnostics.Diagnostics;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    /// <summary>
    /// Gathers the app's logs and data into one diagnostics report zip.
    /// </summary>
    public class LorbeRelDiagnostics
    {
        /// <summary>
        /// Used only for the settings' folders; the fixed folders take every file.
        /// </summary>
        private static readonly string[] LogPatterns = { "*.log", "*.nwl" };

        private readonly string _appLogsFolder;
        private readonly string _serviceLogsFolder;
        private readonly string _userTempFolder;
        private readonly string _systemTempFolder;
        private readonly string _diagnosticsFolder;
        private readonly string _lorbeRelLocalDataFolder;
        private readonly string _updaterLogsFolder;

        public LorbeRelDiagnostics(
            string appLogsFolder,
            string serviceLogsFolder,
            string userTempFolder,
            string systemTempFolder,
            string diagnosticsFolder,
            string lorbeRelLocalDataFolder,
            string updaterLogsFolder)
        {
            _appLogsFolder = appLogsFolder;
            _serviceLogsFolder = serviceLogsFolder;
            _userTempFolder = userTempFolder;
            _systemTempFolder = systemTempFolder;
            _diagnosticsFolder = diagnosticsFolder;
            _lorbeRelLocalDataFolder = lorbeRelLocalDataFolder;
            _updaterLogsFolder = updaterLogsFolder;
        }

        /// <summary>
        /// Writes the report into the diagnostics folder and returns its path.
        /// </summary>
        public string CreateReport(DiagnosticsSettings settings, CancellationToken token)
        {
            // Only the settings' folders honour EnumerateSubFolders; the fixed and temp folders
            // are searched at top level only.
            var files = settings.FoldersPaths
                .SelectMany(folder => LogPatterns.SelectMany(pattern => Files(folder, pattern, settings.EnumerateSubFolders)))
                .Concat(new[] { _appLogsFolder, _serviceLogsFolder, _updaterLogsFolder, _lorbeRelLocalDataFolder }
                    .SelectMany(folder => Files(folder, "*", false)))
                .Concat(new[] { _userTempFolder, _systemTempFolder }.SelectMany(folder => Files(folder, "*LorbeRel*.log", false)))
                .Select(Path.GetFullPath)
                .Distinct(StringComparer.OrdinalIgnoreCase);

            Directory.CreateDirectory(_diagnosticsFolder);
            // Create mode opens the file as new and throws if it exists, so the millisecond in the
            // name keeps reports apart.
            string reportPath = Path.Combine(_diagnosticsFolder, $"diagnostics-{DateTime.Now:yyyyMMdd-HHmmss-fff}.zip");
            using var report = ZipFile.Open(reportPath, ZipArchiveMode.Create);
            foreach (string file in files)
            {
                // Checked once per file, so cancellation takes effect between files, not during a
                // copy, and the thrown exception reaches the caller after the archive is disposed.
                token.ThrowIfCancellationRequested();
                // Files that are still being written, such as this tool's own log, are read shared.
                using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                // The entry name is the path without its root, with forward slashes:
                // C:\ProgramData\App\logs\a.log becomes ProgramData/App/logs/a.log.
                using var entry = report.CreateEntry(file.Substring(Path.GetPathRoot(file).Length).Replace('\\', '/')).Open();
                source.CopyTo(entry);
            }

            if (settings.IncludeInstalledApps)
            {
                // Written as the last entry, one application per line.
                using var writer = new StreamWriter(report.CreateEntry("installed-apps.txt").Open());
                foreach (string app in InstalledApplications.List())
                {
                    writer.WriteLine(app);
                }
            }

            return reportPath;
        }

        /// <summary>
        /// A missing folder gives no files rather than an exception; EnumerateFiles yields files as
        /// the caller iterates.
        /// </summary>
        private static IEnumerable<string> Files(string folder, string pattern, bool enumerateSubFolders) =>
            Directory.Exists(folder)
                ? Directory.EnumerateFiles(folder, pattern, enumerateSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                : Enumerable.Empty<string>();
    }
}
