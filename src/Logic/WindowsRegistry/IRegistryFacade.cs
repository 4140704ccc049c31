/*
 * A single registry operation, implemented by WindowsRegistryFacade.
 */
namespace LorbeRel.DiagnosticsTool.Logic.WindowsRegistry
{
    public interface IRegistryFacade
    {
        void DisableDnsCacheService();
    }
}
