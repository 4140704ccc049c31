using System.IO;
using System.IO.Compression;

namespace LorbeRel.DiagnosticsTool.Logic.Dumps
{
    public class FileCompressor
    {
        /// <summary>
        /// Puts the file into a zip beside it and returns the zip's path.
        /// </summary>
        public string Compress(string filePath)
        {
            string zipPath = Path.ChangeExtension(filePath, ".zip");
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
            }

            return zipPath;
        }
    }
}
