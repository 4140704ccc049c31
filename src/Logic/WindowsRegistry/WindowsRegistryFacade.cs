/*
 * Disables the Dnscache service by setting the Start value of its services key to 4 through
 * IRegistryManager. Only the registry value is written; the running service is not stopped here.
 */
namespace LorbeRel.DiagnosticsTool.Logic.WindowsRegistry
{
    public class WindowsRegistryFacade : IRegistryFacade
    {
        private const string DnsCacheServiceKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache";
        private const int DisabledStart = 4;

        private readonly IRegistryManager _registryManager;

        public WindowsRegistryFacade(IRegistryManager registryManager)
        {
            _registryManager = registryManager;
        }

        public void DisableDnsCacheService() => _registryManager.SetValue(DnsCacheServiceKey, "Start", DisabledStart);
    }
}
