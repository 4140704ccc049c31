/*
 * Deletes the app's meshnet folder under the machine-wide application data folder, with all it
 * contains, and does nothing when that folder is missing.
 */
using System;
using System.IO;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    public class MeshnetReset
    {
        /// <summary>
        /// Removes the meshnet data that the service keeps.
        /// </summary>
        public void Reset(string appName)
        {
            string meshnetFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "meshnet");
            if (Directory.Exists(meshnetFolder))
            {
                Directory.Delete(meshnetFolder, true);
            }
        }
    }
}
