/*
 * Drives the app dump button, which starts a dump and cancels it if it is clicked again while the
 * dump runs. Starting sets DumpingApp, publishes a busy message to every handler and awaits the
 * dump strategy with this instance's Canceller. The finally block clears the flag and publishes
 * not-busy whether the dump completes or is cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Liberation.Diagnostics.Core;
using Melranex.Logging.Abstractions;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;
using LorbeRel.DiagnosticsTool.Logic.Dumps;

namespace LorbeRel.DiagnosticsTool.ViewModels
{
    public class AppDumpViewModel : Screen, IHandle<AppBusyMessage>
    {
        private readonly AppDumpStrategy _strategy;
        private readonly IEventAggregator _eventAggregator;
        private bool _dumpingApp;
        private bool _canCreateAppDump = true;
        private readonly Canceller _canceller = new();
        private readonly Melranex.Logging.Abstractions.ILog _logger = Melranex.Logging.LogProvider.GetCurrentClassLogger();

        public AppDumpViewModel(AppDumpStrategy strategy, IEventAggregator eventAggregator)
        {
            _strategy = strategy;
            _eventAggregator = eventAggregator;
        }

        public bool CanCreateAppDump
        {
            get => _canCreateAppDump;
            set => Set(ref _canCreateAppDump, value);
        }

        public bool DumpingApp
        {
            get => _dumpingApp;
            set => Set(ref _dumpingApp, value);
        }

        public async void CreateAppDump()
        {
            // A click during a running dump cancels through the same Canceller that Execute
            // received, instead of starting a second dump; the running dump's finally block then
            // ends it.
            if (DumpingApp)
            {
                _canceller.Cancel();
                return;
            }

            try
            {
                // The flag is set before busy is published, so this view model's own
                // HandleAsync sees it and keeps the button enabled for cancelling.
                DumpingApp = true;
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(true));
                _logger.Info("Waiting for app dump file to be created");
                await _strategy.Execute(_canceller);
            }
            catch (OperationCanceledException)
            {
                _logger.Info("Dump writting was cancelled");
            }
            finally
            {
                DumpingApp = false;
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(false));
            }
        }

        public async Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
        {
            // Example: IsBusy true with DumpingApp true gives true, so the cancel click stays
            // possible; IsBusy true with DumpingApp false gives false.
            CanCreateAppDump = !message.IsBusy || DumpingApp;
            await Task.CompletedTask;
        }
    }
}
