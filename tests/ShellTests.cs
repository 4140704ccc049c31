/*
 * Tests how the shell joins its parts: every child view model exists, a line logged through
 * LogProvider reaches the log panel, and a busy message disables a button. A second test follows
 * the log panel's state through busy, not-busy and an error, and checks that a new busy and
 * not-busy pair clears the earlier lines.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using LorbeRel.DiagnosticsTool.ViewModels;
using LorbeRel.DiagnosticsTool.ViewModels.Enums;
using Melranex.Logging;
using Xunit;

namespace LorbeRel.DiagnosticsTool.Tests;

public class ShellTests
{
    [Fact]
    public async Task Start_JoinsTheViewModelsLoggingAndMessages()
    {
        var app = new Harness();

        Assert.All(
            new object[] { app.Shell.Diagnostics, app.Shell.AppReset, app.Shell.AppDump, app.Shell.ServiceDump, app.Shell.NetworkFlush, app.Shell.DnsToggle, app.Shell.Log },
            Assert.NotNull);
        LogProvider.GetCurrentClassLogger().Info("started");
        Assert.Contains("Info: started", app.Shell.Log.Items);
        // The publish is awaited, so the button state is already updated when it is checked.
        await app.Events.PublishOnUIThreadAsync(new AppBusyMessage(true));
        Assert.False(app.Shell.DnsToggle.CanDnsCacheTurnOff);
    }

    [Fact]
    public async Task LogPanel_ShowsLinesAndFollowsTheJobsState()
    {
        var app = new Harness();
        var log = app.Shell.Log;
        var events = app.Events;
        var logger = LogProvider.GetCurrentClassLogger();

        await events.PublishOnUIThreadAsync(new AppBusyMessage(true));
        // A busy message alone moves the state to Executing, before any line is logged.
        Assert.Equal(CurrentDiagnosticsState.Executing, log.CurrentDiagnosticsState);
        logger.Info("working");
        await events.PublishOnUIThreadAsync(new AppBusyMessage(false));
        Assert.Equal(new[] { "Info: working" }, log.Items);
        Assert.Equal(CurrentDiagnosticsState.Complete, log.CurrentDiagnosticsState);

        // An error line on its own sets Failed and shows the panel, with no busy message involved.
        logger.Error("broken", new System.Exception("cause"));
        Assert.Equal(CurrentDiagnosticsState.Failed, log.CurrentDiagnosticsState);
        Assert.True(log.IsLogVisible);

        await events.PublishOnUIThreadAsync(new AppBusyMessage(true));
        await events.PublishOnUIThreadAsync(new AppBusyMessage(false));
        // The next job's busy message clears the old lines. Ending with no line logged gives
        // NotExecuted, whereas the earlier pair with one line gave Complete.
        Assert.Empty(log.Items);
        Assert.Equal(CurrentDiagnosticsState.NotExecuted, log.CurrentDiagnosticsState);
    }
}
