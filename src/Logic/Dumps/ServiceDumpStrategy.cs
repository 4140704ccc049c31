/*
 * Collects a crash dump of the service's executable into the dumps folder through DumpManager,
 * using the caller's token. The exe name must include its extension, since DumpRegistry uses it as
 * the LocalDumps subkey name.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LorbeRel.DiagnosticsTool.Logic.Dumps
{
    public class ServiceDumpStrategy
    {
        private readonly DumpManager _dumpManager;
        private readonly string _dumpsFolder;
        private readonly string _serviceExeName;

        public ServiceDumpStrategy(DumpManager dumpManager, string dumpsFolder, string serviceExeName)
        {
            _dumpManager = dumpManager;
            _dumpsFolder = dumpsFolder;
            _serviceExeName = serviceExeName;
        }

        public Task Execute(CancellationToken token) => _dumpManager.CollectDumpAsync(_serviceExeName, _dumpsFolder, token);
    }
}
