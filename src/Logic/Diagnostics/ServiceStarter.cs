/*
 * Runs sc with stop or start and the service name, without the shell or a window, logs what sc
 * prints and waits for it to exit. The exit code is not read, so Stop and Start return normally
 * whatever sc reports, and sc stop returns once the stop is requested, not when the service has
 * stopped.
 */
using System.Diagnostics;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    /// <summary>
    /// Stops and starts Windows services with sc.
    /// </summary>
    public class ServiceStarter
    {
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        public void Stop(string serviceName) => RunSc("stop", serviceName);

        public void Start(string serviceName) => RunSc("start", serviceName);

        private void RunSc(string command, string serviceName)
        {
            using var process = Process.Start(new ProcessStartInfo("sc", $"{command} {serviceName}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            })!;
            // Reading all output before WaitForExit keeps sc from blocking on a full redirected
            // pipe.
            _logger.Info(process.StandardOutput.ReadToEnd().Trim());
            process.WaitForExit();
        }
    }
}
