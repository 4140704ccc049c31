/*
 * View model for the service-dump button, whose single command either starts
 * ServiceDumpStrategy.Execute or cancels a dump already running. While dumping, it broadcasts
 * AppBusyMessage through the event aggregator, and it listens for that same message to decide
 * whether its button stays enabled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;
using LorbeRel.DiagnosticsTool.Logic.Dumps;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.DiagnosticsTool.ViewModels;

public class ServiceDumpViewModel : Screen, IHandle<AppBusyMessage>
{
    private readonly ServiceDumpStrategy _strategy;
    private IEventAggregator _eventAggregator;
    private bool _dumpingService;
    private Canceller _canceller = new();
    private readonly Melranex.Logging.Abstractions.ILog _logger = LogProvider.GetCurrentClassLogger();

    private bool _canCreateServiceDump = true;

    public ServiceDumpViewModel(
        ServiceDumpStrategy strategy,
        IEventAggregator eventAggregator)
    {
        _strategy = strategy;
        _eventAggregator = eventAggregator;
    }

    public bool CanCreateServiceDump
    {
        get => _canCreateServiceDump;
        set => Set(ref _canCreateServiceDump, value);
    }

    public bool DumpingService
    {
        get => _dumpingService;
        set => Set(ref _dumpingService, value);
    }

    /// <summary>
    /// Calling this again while DumpingService is true cancels the running dump instead of starting
    /// another. The finally block broadcasts not-busy and clears the flag whether the strategy
    /// finishes, is cancelled or throws.
    /// </summary>
    public async void CreateServiceDump()
    {
        if (DumpingService)
        {
            _canceller.Cancel();
            return;
        }

        try
        {
            DumpingService = true;
            await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(true));
            _logger.Info("Waiting for service dump file to be created");
            await _strategy.Execute(_canceller.Token);
        }
        catch (OperationCanceledException)
        {
            _logger.Info("Dump writting was cancelled");
        }
        finally
        {
            await _eventAggregator.PublishOnUIThreadAsync(new AppBusyMessage(false));
            DumpingService = false;
        }
    }

    public Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
    {
        // Busy work elsewhere disables the button. This view model's own busy message arrives
        // after DumpingService is already true, so the button stays enabled and can be used to
        // cancel.
        CanCreateServiceDump = !message.IsBusy || DumpingService;
        return Task.CompletedTask;
    }
}
