/*
 * Turns off DNS caching through the registry facade and uses the same start-or-cancel button
 * pattern as the dump view model. DnsServiceWorking is set before busy is published, so this
 * button stays enabled while the others are disabled. The facade call is made directly on the
 * calling thread without an await. The finally block publishes not-busy first and clears the flag
 * afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Melranex.Logging.Abstractions;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;
using LorbeRel.DiagnosticsTool.Logic.WindowsRegistry;

namespace LorbeRel.DiagnosticsTool.ViewModels
{
    public class DnsToggleViewModel : Screen, IHandle<AppBusyMessage>
    {
        private readonly IRegistryFacade _windowsRegistryFacade;
        private bool _dnsServiceWorking;
        private IEventAggregator _eventAggregator;
        private Canceller _canceller = new();
        private readonly Melranex.Logging.Abstractions.ILog _logger = Melranex.Logging.LogProvider.GetCurrentClassLogger();
        private bool _canDnsCacheTurnOff = true;

        public DnsToggleViewModel(IRegistryFacade windowsRegistryFacade, IEventAggregator eventAggregator)
        {
            _windowsRegistryFacade = windowsRegistryFacade;
            _eventAggregator = eventAggregator;
        }

        public bool CanDnsCacheTurnOff
        {
            get => _canDnsCacheTurnOff;
            set => Set(ref _canDnsCacheTurnOff, value);
        }

        public bool DnsServiceWorking
        {
            get => _dnsServiceWorking;
            set => Set(ref _dnsServiceWorking, value);
        }

        public async void DnsCacheTurnOff()
        {
            try
            {
                if (DnsServiceWorking)
                {
                    _canceller.Cancel();
                }
                else
                {
                    DnsServiceWorking = true;
                    await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(true));
                    _logger.Info("Waiting for DNS caching to be turned off");
                    _windowsRegistryFacade.DisableDnsCacheService();
                    // This message is logged only if the facade call returns without throwing.
                    _logger.Info("DNS caching was turned off. Please restart your device.");
                }
            }
            catch (OperationCanceledException)
            {
                _logger.Info("DNS toggle was cancelled");
            }
            finally
            {
                // Not-busy is published while DnsServiceWorking is still true; either way
                // HandleAsync computes !false || true = true, and the flag is cleared only
                // afterwards.
                await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(false));
                DnsServiceWorking = false;
            }
        }

        public async Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
        {
            // The button stays enabled while this view model is working, so a click can reach the
            // cancel branch; otherwise it follows the busy state.
            CanDnsCacheTurnOff = !message.IsBusy || DnsServiceWorking;
            await Task.CompletedTask;
        }
    }
}
