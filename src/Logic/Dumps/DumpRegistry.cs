/*
 * Writes and removes the Windows Error Reporting LocalDumps subkey for one exe, which tells
 * Windows where to save that exe's crash dumps and of what kind. Enable writes the folder and the
 * dump type under a subkey named after the exe; Disable deletes that whole subkey.
 */
using LorbeRel.DiagnosticsTool.Logic.WindowsRegistry;

namespace LorbeRel.DiagnosticsTool.Logic.Dumps
{
    /// <summary>
    /// Turns Windows Error Reporting's full local crash dumps of an exe on and off.
    /// </summary>
    public class DumpRegistry
    {
        private const string LocalDumpsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\";
        /// <summary>
        /// In LocalDumps settings DumpType 2 means a full dump.
        /// </summary>
        private const int FullDump = 2;

        private readonly IRegistryManager _registryManager;

        public DumpRegistry(IRegistryManager registryManager)
        {
            _registryManager = registryManager;
        }

        public void EnableLocalDumps(string exeName, string dumpsFolder)
        {
            _registryManager.SetValue(LocalDumpsKey + exeName, "DumpFolder", dumpsFolder);
            _registryManager.SetValue(LocalDumpsKey + exeName, "DumpType", FullDump);
        }

        public void DisableLocalDumps(string exeName) => _registryManager.DeleteKeyTree(LocalDumpsKey + exeName);
    }
}
