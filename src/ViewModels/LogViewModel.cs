/*
 * Holds the log lines shown in the log panel and the overall diagnostics state that drives the
 * status icon. A busy message clears the lines and sets Executing. The matching not-busy message
 * keeps Failed, else sets Complete if any line was logged and NotExecuted if none was. An
 * Error-level line marks the run Failed and opens the panel.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using LorbeRel.DiagnosticsTool.ViewModels.Enums;
using LorbeRel.Shared;

namespace LorbeRel.DiagnosticsTool.ViewModels
{
    public class LogViewModel : Screen, IHandle<AppBusyMessage>
    {
        private bool _isLogVisible;
        private CurrentDiagnosticsState _currentDiagnosticsState;

        public bool IsLogVisible
        {
            get => _isLogVisible;
            set => Set(ref _isLogVisible, value);
        }

        public CurrentDiagnosticsState CurrentDiagnosticsState
        {
            get => _currentDiagnosticsState;
            set => Set(ref _currentDiagnosticsState, value);
        }
        public void Log(string message, object logLevel)
        {
            // Empty messages and a null level are dropped without touching the state or the list.
            if (message.IsNullOrEmpty() || logLevel == null)
            {
                return;
            }

            // Only an NLog LogLevel named Error sets Failed and shows the panel; any other level
            // object is just printed.
            if (logLevel is LogLevel nLogLevel && nLogLevel.Name == "Error")
            {
                CurrentDiagnosticsState = CurrentDiagnosticsState.Failed;
                IsLogVisible = true;
            }

            // Each line is prefixed with the level's string form, for example "Info: message".
            Items.Add($"{logLevel}: {message}");
        }

        public async Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
        {
            if (message.IsBusy)
            {
                Items.Clear();
            }

            // Example: busy gives Executing; not-busy after an Error line keeps Failed; not-busy
            // after three logged lines gives Complete; not-busy with no lines gives NotExecuted.
            CurrentDiagnosticsState = message.IsBusy ? CurrentDiagnosticsState.Executing : CurrentDiagnosticsState == CurrentDiagnosticsState.Failed ? CurrentDiagnosticsState.Failed : Items.Any() ? CurrentDiagnosticsState.Complete : CurrentDiagnosticsState.NotExecuted;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Each call flips the panel's visibility rather than forcing it open.
        /// </summary>
        public void ExpandLogs() => IsLogVisible = !IsLogVisible;

        public BindableCollection<string> Items { get; } = new();
    }
}
