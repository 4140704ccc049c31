using System.IO;

namespace LorbeRel.DiagnosticsTool.Logic.Dumps
{
    public class DumpCompressionManager
    {
        private readonly FileCompressor _fileCompressor;

        public DumpCompressionManager(FileCompressor fileCompressor)
        {
            _fileCompressor = fileCompressor;
        }

        /// <summary>
        /// Compresses the dump, removes the raw file and returns the zip's path.
        /// </summary>
        public string Compress(string dumpPath)
        {
            string zipPath = _fileCompressor.Compress(dumpPath);
            File.Delete(dumpPath);
            return zipPath;
        }
    }
}
