using Caliburn.Micro;

namespace LorbeRel.DiagnosticsTool.UI
{
    /// <summary>
    /// Warns before a diagnostics report is sent; closes with true to send it.
    /// </summary>
    public class DiagnosticsWarningViewModel : Screen
    {
        public bool IncludeInstalledApps { get; set; }

        public void Send() => TryCloseAsync(true);

        public void Cancel() => TryCloseAsync(false);
    }
}
