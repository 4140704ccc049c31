/*
 * Polls a folder every 500 ms until a .dmp file appears that was not there when the call began and
 * that can be opened exclusively. Files present at the start never count, so an old dump is not
 * returned. The loop ends only with such a dump or when the token cancels, which makes Task.Delay
 * throw.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LorbeRel.DiagnosticsTool.Logic.Dumps
{
    public class DirectoryWatcher
    {
        private static readonly int PollMilliseconds = 500;

        /// <summary>
        /// Waits for a new dump file in the folder and returns its path once its writer has let go of it.
        /// </summary>
        public async Task<string> WaitForDumpAsync(string folder, CancellationToken token)
        {
            Directory.CreateDirectory(folder);
            var existing = new HashSet<string>(Directory.GetFiles(folder, "*.dmp"));
            while (true)
            {
                await Task.Delay(PollMilliseconds, token);
                string dump = Directory.GetFiles(folder, "*.dmp").FirstOrDefault(file => !existing.Contains(file));
                if (dump != null && IsReleased(dump))
                {
                    return dump;
                }
            }
        }

        private static bool IsReleased(string path)
        {
            try
            {
                // FileShare.None fails with IOException while the writer still has the file open,
                // so a half-written dump is not returned and the next poll tries again.
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
