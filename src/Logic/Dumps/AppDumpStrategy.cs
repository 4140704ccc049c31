/*
 * Collects a crash dump of the app's executable into the dumps folder through DumpManager. The
 * exe's file name with its extension, as the LocalDumps subkey needs, comes from the configured
 * path. The canceller's token is read once here, so a later Cancel still cancels this wait.
 */
using System.IO;
using System.Threading.Tasks;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;

namespace LorbeRel.DiagnosticsTool.Logic.Dumps
{
    public class AppDumpStrategy
    {
        private readonly DumpManager _dumpManager;
        private readonly string _dumpsFolder;
        private readonly string _appExeLocation;

        public AppDumpStrategy(DumpManager dumpManager, string dumpsFolder, string appExeLocation)
        {
            _dumpManager = dumpManager;
            _dumpsFolder = dumpsFolder;
            _appExeLocation = appExeLocation;
        }

        public Task Execute(Canceller canceller) =>
            _dumpManager.CollectDumpAsync(Path.GetFileName(_appExeLocation), _dumpsFolder, canceller.Token);
    }
}
