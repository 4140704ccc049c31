/*
 * Root screen that receives the tool's child view models through its constructor and exposes each
 * one as a read-only property for binding. It shows an overlay when a DimScreenMessage asks for
 * one and ends the process when it is deactivated.
 */
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace LorbeRel.DiagnosticsTool.ViewModels;

public class ShellViewModel : Screen, IHandle<DimScreenMessage>
{
    private bool _showOverlay;

    public ShellViewModel(
        DiagnosticsViewModel diagnostics,
        AppResetViewModel appReset,
        AppDumpViewModel appDump,
        ServiceDumpViewModel serviceDump,
        NetworkFlushViewModel networkFlush,
        DnsToggleViewModel dns,
        LogViewModel log)
    {
        Diagnostics = diagnostics;
        AppReset = appReset;
        AppDump = appDump;
        ServiceDump = serviceDump;
        NetworkFlush = networkFlush;
        Log = log;
        DnsToggle = dns;
    }

    public bool ShowOverlay
    {
        get => _showOverlay;
        // Raises a change notification on every set, even when the value is unchanged;
        // NotifyOfPropertyChange takes the caller's name, ShowOverlay, as the property name.
        set 
        {
            _showOverlay = value;
            NotifyOfPropertyChange();
        }
    }

    public DiagnosticsViewModel Diagnostics { get; }

    public AppResetViewModel AppReset { get; }

    public AppDumpViewModel AppDump { get; }
    
    public ServiceDumpViewModel ServiceDump { get; }
    
    public NetworkFlushViewModel NetworkFlush { get; }

    public LogViewModel Log { get; }
    public DnsToggleViewModel DnsToggle { get; }

    public Task HandleAsync(DimScreenMessage message, CancellationToken cancellationToken)
    {
        ShowOverlay = message.Enable;
        return Task.CompletedTask;
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
        await base.OnInitializeAsync(cancellationToken);
        DisplayName = Properties.Resources.MainWindowTitle;
    }

    /// <summary>
    /// Exits the whole process with code 0 on any deactivation, whether or not close is true.
    /// </summary>
    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        System.Environment.Exit(0);
    }
}
