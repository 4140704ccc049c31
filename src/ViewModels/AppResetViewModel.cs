/*
 * Runs the app reset off the UI thread. It publishes busy before the reset and not-busy after it,
 * which disables this button and every other handler's in between.
 */
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;

namespace LorbeRel.DiagnosticsTool.ViewModels
{
    public class AppResetViewModel : Screen, IHandle<AppBusyMessage>
    {
        private readonly LorbeRelAppReset _appReset;
        private readonly IEventAggregator _eventAggregator;
        private bool _canAppReset = true;

        public AppResetViewModel(LorbeRelAppReset appReset, IEventAggregator eventAggregator)
        {
            _appReset = appReset;
            _eventAggregator = eventAggregator;
        }

        public bool CanAppReset
        {
            get => _canAppReset;
            set => Set(ref _canAppReset, value);
        }

        public async void AppReset()
        {
            try
            {
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(true));
                // Task.Run keeps the reset from blocking the UI thread while the awaiting method
                // waits for it.
                await Task.Run(() => _appReset.Reset());
            }
            finally
            {
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(false));
            }
        }

        public async Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
        {
            // No in-progress flag is kept, so this button is disabled during its own reset as
            // well.
            CanAppReset = !message.IsBusy;
            await Task.CompletedTask;
        }
    }
}
