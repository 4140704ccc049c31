/*
 * Launches the given executable through Process.Start and returns without waiting for it.
 */
using System.Diagnostics;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    public class AppStarter
    {
        public void Start(string appExeLocation) => Process.Start(appExeLocation);
    }
}
