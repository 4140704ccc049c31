/*
 * Builds the tool's object graph from its Autofac modules with DialogAnswers in place of real
 * dialogs, configures logging and resolves the shell. The harness subscribes itself to
 * AppBusyMessage so tests can wait on the busy and not-busy sequence a job publishes, polling
 * through Until. Test parallelization is off for the whole assembly because the tests share the
 * registry, per-user folders and the logging configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using LorbeRel.DiagnosticsTool.Ioc;
using LorbeRel.DiagnosticsTool.Logging;
using LorbeRel.DiagnosticsTool.UI;
using LorbeRel.DiagnosticsTool.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorbeRel.DiagnosticsTool.Tests;

/// <summary>
/// The tool as the bootstrapper joins it, with logging configured, dialogs answered by
/// <see cref="Dialogs"/> and the busy messages recorded.
/// </summary>
internal class Harness : IHandle<AppBusyMessage>
{
    public Harness()
    {
        var builder = new ContainerBuilder();
        builder.RegisterModule<DiagnosticsToolModelsModule>();
        builder.RegisterModule<DiagnosticsModule>();
        // This comes after the modules, so with Autofac's last-registration-wins rule the dialogs
        // stub is the window manager that gets resolved.
        builder.RegisterInstance(Dialogs).As<IWindowManager>();
        Container = builder.Build();
        // The tests read log lines from the shell's log panel, so logging is configured before the
        // shell exists or any job runs.
        Container.Resolve<LogConfiguration>().CreateConfiguration();
        Shell = Container.Resolve<ShellViewModel>();
        // Subscribing on the publishing thread records each message as it is published, with no UI
        // dispatcher needed.
        Container.Resolve<IEventAggregator>().SubscribeOnPublishedThread(this);
    }

    public IContainer Container { get; }

    public ShellViewModel Shell { get; }

    public IEventAggregator Events => Container.Resolve<IEventAggregator>();

    public DialogAnswers Dialogs { get; } = new();

    public List<bool> BusyMessages { get; } = new();

    /// <summary>
    /// The tests' expected arrays follow this order.
    /// </summary>
    public bool[] ButtonsEnabled => new[]
    {
        Shell.Diagnostics.CanSendDiagnostics, Shell.AppReset.CanAppReset, Shell.AppDump.CanCreateAppDump,
        Shell.ServiceDump.CanCreateServiceDump, Shell.NetworkFlush.CanNetworkFlush, Shell.DnsToggle.CanDnsCacheTurnOff
    };

    public Task HandleAsync(AppBusyMessage message, CancellationToken cancellationToken)
    {
        // Jobs publish from other threads while NotBusy reads the list, so both sides lock it.
        lock (BusyMessages)
        {
            BusyMessages.Add(message.IsBusy);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Waits until the job has published not-busy as its last of <paramref name="messages"/> busy messages.
    /// </summary>
    public Task NotBusy(int messages = 2) => Until(() =>
    {
        lock (BusyMessages)
        {
            // With the default of two, [true, false] passes, while [true] or [true, false, true]
            // keeps waiting.
            return BusyMessages.Count >= messages && !BusyMessages.Last();
        }
    });

    public static async Task Until(Func<bool> condition)
    {
        // Polls up to 100 times at 100 ms, about ten seconds, and the final assert turns a timeout
        // into a test failure instead of a hang.
        for (int i = 0; i < 100 && !condition(); i++)
        {
            await Task.Delay(100);
        }

        Assert.True(condition());
    }
}

internal class DialogAnswers : IWindowManager
{
    public bool Send { get; set; } = true;

    public bool IncludeInstalledApps { get; set; }

    public List<object> Shown { get; } = new();

    public Task<bool?> ShowDialogAsync(object rootModel)
    {
        Shown.Add(rootModel);
        // Only the diagnostics warning is answered with Send and given IncludeInstalledApps; every
        // other dialog is answered true.
        if (rootModel is DiagnosticsWarningViewModel warning)
        {
            warning.IncludeInstalledApps = IncludeInstalledApps;
            return Task.FromResult<bool?>(Send);
        }

        return Task.FromResult<bool?>(true);
    }

    public Task ShowWindowAsync(object rootModel) => Task.CompletedTask;
}
