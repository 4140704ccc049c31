/*
 * Clears one app's local state in order: kills its processes by name, deletes everything in its
 * folder under the user's local application data except a logs subfolder, and removes its registry
 * tree under the current user. The processes go first so that they no longer hold the files that
 * are then deleted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LorbeRel.DiagnosticsTool.Logic.WindowsRegistry;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    /// <summary>
    /// Ends the app's processes and removes its own data.
    /// </summary>
    public class AppReset
    {
        private readonly IRegistryManager _registryManager;

        public AppReset(IRegistryManager registryManager)
        {
            _registryManager = registryManager;
        }

        public void Reset(string appName, params string[] processNames)
        {
            // Process.GetProcessesByName takes names without the .exe extension; a name with no
            // running process adds nothing.
            foreach (var process in processNames.SelectMany(Process.GetProcessesByName))
            {
                process.Kill();
                // Waiting for exit lets the process release its files before the deletes below.
                process.WaitForExit();
            }

            var dataFolder = new DirectoryInfo(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName));
            // The logs folder stays: this tool is writing its own log there.
            foreach (var entry in dataFolder.Exists ? dataFolder.GetFileSystemInfos() : new FileSystemInfo[0])
            {
                if (entry is DirectoryInfo folder)
                {
                    if (folder.Name != "logs")
                    {
                        folder.Delete(true);
                    }
                }
                else
                {
                    // Plain files at the folder's top level are removed; only subfolders are
                    // checked against the logs name.
                    entry.Delete();
                }
            }

            _registryManager.DeleteKeyTree($@"HKEY_CURRENT_USER\Software\{appName}");
        }
    }
}
