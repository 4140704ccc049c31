/*
 * Runs the network flush on a thread pool thread, with busy and not-busy messages before and after
 * it, so every action button, including this one, is disabled while the flush runs.
 */
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Liberation.Diagnostics;

namespace LorbeRel.DiagnosticsTool.ViewModels
{
    public class NetworkFlushViewModel : Screen, IHandle<AppBusyMessage>
    {
        private readonly NetworkFlush _networkFlush;
        private readonly IEventAggregator _eventAggregator;
        private bool _canNetworkFlush = true;

        public NetworkFlushViewModel(NetworkFlush networkFlush, IEventAggregator eventAggregator)
        {
            _networkFlush = networkFlush;
            _eventAggregator = eventAggregator;
        }

        public bool CanNetworkFlush
        {
            get => _canNetworkFlush;
            set => Set(ref _canNetworkFlush, value);
        }

        public async void NetworkFlush()
        {
            try
            {
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(true));
                // The await keeps the not-busy message from being published until the flush has
                // returned.
                await Task.Run(() => _networkFlush.Execute());
            }
            finally
            {
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(false));
            }
        }

        public void Handle(AppBusyMessage message) => CanNetworkFlush = !message.IsBusy;

        public Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
        {
            // No in-progress flag is kept, so a busy message disables this button even during its
            // own flush.
            CanNetworkFlush = !message.IsBusy;
            return Task.CompletedTask;
        }
    }
}
