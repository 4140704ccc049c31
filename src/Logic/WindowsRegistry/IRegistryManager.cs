namespace LorbeRel.DiagnosticsTool.Logic.WindowsRegistry
{
    /// <summary>
    /// Writes the registry on full key paths, such as "HKEY_LOCAL_MACHINE\SOFTWARE\...".
    /// </summary>
    public interface IRegistryManager
    {
        void SetValue(string keyPath, string name, object value);

        void DeleteKeyTree(string keyPath);
    }
}
