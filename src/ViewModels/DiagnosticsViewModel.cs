/*
 * Sends a diagnostic report after the user confirms a warning dialog, then shows the returned
 * ticket number in a popup. A fresh warning view model comes from the factory on each click. Every
 * dialog is shown between DimScreenMessage true and false publishes. On confirmation the method
 * publishes busy and runs the send strategy on a thread pool thread. It stores the int result on
 * the shared popup view model. The finally block publishes not-busy on every path, including a
 * declined dialog.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Liberation.Diagnostics.Core;
using Melranex.Logging.Abstractions;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;
using LorbeRel.DiagnosticsTool.UI;

namespace LorbeRel.DiagnosticsTool.ViewModels
{
    public class DiagnosticsViewModel : Screen, IHandle<AppBusyMessage>
    {
        private readonly SendDiagnosticsStrategy _strategy;
        private readonly Func<DiagnosticsWarningViewModel> _diagnosticsWarningViewModelFactory;
        private readonly ReportSentPopupViewModel _reportSentPopupViewModel;
        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly Melranex.Logging.Abstractions.ILog _logger = Melranex.Logging.LogProvider.GetCurrentClassLogger();
        private bool _canSendDiagnostics = true;

        public DiagnosticsViewModel(
            SendDiagnosticsStrategy strategy,
            Func<DiagnosticsWarningViewModel> diagnosticsWarningViewModelFactory,
            ReportSentPopupViewModel reportSentPopupViewModel,
            IWindowManager windowManager,
            IEventAggregator eventAggregator
            )
        {
            _strategy = strategy;
            _diagnosticsWarningViewModelFactory = diagnosticsWarningViewModelFactory;
            _reportSentPopupViewModel = reportSentPopupViewModel;
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
        }

        public bool CanSendDiagnostics
        {
            get => _canSendDiagnostics;
            set => Set(ref _canSendDiagnostics, value);
        }

        public async void SendDiagnostics()
        {
            try
            {
                var warningViewModel = _diagnosticsWarningViewModelFactory();
                bool? result = await ShowDimmedDialog(warningViewModel);
                // ShowDialogAsync yields a nullable bool, and only an explicit true sends; false
                // and null both skip straight to the finally block.
                if (result == true)
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(true));
                    // IncludeInstalledApps is read from the same warning instance the user just
                    // closed, so the choice made in the dialog carries into the report settings.
                    _reportSentPopupViewModel.TicketNumber = await Task.Run(() => ExecuteSendDiagnosticsStrategy(warningViewModel.IncludeInstalledApps, CancellationToken.None));
                    ShowDimmedDialog(_reportSentPopupViewModel);
                }

            }
            catch (Exception e) when (e is OperationCanceledException or HttpRequestException)
            {
                _logger.Info("Failed to send diagnostics");
            }
            finally
            {
                // This also runs when the dialog was declined, so handlers receive a not-busy
                // message without a preceding busy one.
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(false));
            }
        }

        public async Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
        {
            CanSendDiagnostics = !message.IsBusy;
            await Task.CompletedTask;
        }

        private async Task<int> ExecuteSendDiagnosticsStrategy(bool includeInstalledApps, CancellationToken token)
        {
            // The report gathers files from three folders, each searched recursively: the current
            // working directory, and a LorbeRel folder under both the machine-wide and the
            // per-user application data folders.
            var diagnosticsSettings = new DiagnosticsSettings
            {
                IncludeInstalledApps = includeInstalledApps,
                FoldersPaths = new[]
                {
                    Directory.GetCurrentDirectory(),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel"),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorbeRel")
                },
                EnumerateSubFolders = true
            };

            return await _strategy.Execute(diagnosticsSettings, token);
        }

        /// <summary>
        /// Dims the screen behind a modal dialog, undims it in finally even if showing the dialog
        /// throws, and returns the dialog's result unchanged.
        /// </summary>
        private async Task<bool?> ShowDimmedDialog(Screen screen)
        {
            try
            {
                await _eventAggregator.PublishOnUIThreadAsync(new DimScreenMessage(true));
                return await _windowManager.ShowDialogAsync(screen);
            }
            finally
            {
                await _eventAggregator.PublishOnUIThreadAsync(new DimScreenMessage(false));
            }
        }
    }

    /// <summary>
    /// Carries a request to dim (true) or undim (false) the screen behind a dialog.
    /// </summary>
    public sealed class DimScreenMessage
    {
        public DimScreenMessage(bool enable) => Enable = enable;

        public bool Enable { get; }
    }
}
