using System.Threading;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.DiagnosticsTool.Logic.Dumps
{
    public class DumpManager
    {
        private readonly DumpRegistry _dumpRegistry;
        private readonly DirectoryWatcher _directoryWatcher;
        private readonly DumpCompressionManager _dumpCompressionManager;
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        public DumpManager(DumpRegistry dumpRegistry, DirectoryWatcher directoryWatcher, DumpCompressionManager dumpCompressionManager)
        {
            _dumpRegistry = dumpRegistry;
            _directoryWatcher = directoryWatcher;
            _dumpCompressionManager = dumpCompressionManager;
        }

        /// <summary>
        /// Has Windows Error Reporting write the exe's crash dump into the folder, waits for it
        /// and compresses it; local dumps are turned off again whatever happens.
        /// </summary>
        public async Task CollectDumpAsync(string exeName, string dumpsFolder, CancellationToken token)
        {
            try
            {
                _dumpRegistry.EnableLocalDumps(exeName, dumpsFolder);
                string dump = await _directoryWatcher.WaitForDumpAsync(dumpsFolder, token);
                _logger.Info($"Dump file was saved to {_dumpCompressionManager.Compress(dump)}");
            }
            finally
            {
                _dumpRegistry.DisableLocalDumps(exeName);
            }
        }
    }
}
