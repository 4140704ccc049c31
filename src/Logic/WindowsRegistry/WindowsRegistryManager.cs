/*
 * Implements IRegistryManager on Microsoft.Win32.Registry: SetValue passes the full path to
 * Registry.SetValue, which creates missing keys, while DeleteKeyTree splits the path at the first
 * backslash into a root and a subkey path.
 */
using Microsoft.Win32;

namespace LorbeRel.DiagnosticsTool.Logic.WindowsRegistry
{
    public class WindowsRegistryManager : IRegistryManager
    {
        public void SetValue(string keyPath, string name, object value) => Registry.SetValue(keyPath, name, value);

        public void DeleteKeyTree(string keyPath)
        {
            int separator = keyPath.IndexOf('\\');
            // Only these two roots are known; any other, or a path with no backslash, fails before
            // anything is deleted.
            var root = keyPath.Substring(0, separator) switch
            {
                "HKEY_LOCAL_MACHINE" => Registry.LocalMachine,
                "HKEY_CURRENT_USER" => Registry.CurrentUser,
                var name => throw new System.ArgumentException($"Unknown registry root {name}", nameof(keyPath))
            };
            // For HKEY_CURRENT_USER\Software\App this deletes Software\App under the current user;
            // false makes a missing subkey no error.
            root.DeleteSubKeyTree(keyPath.Substring(separator + 1), false);
        }
    }
}
