/*
 * Tests the diagnostics report from end to end. One test has a shell built by Harness send
 * diagnostics to a local help-desk server, then opens the zip that server stores and checks it for
 * the app log and, when chosen, the installed-apps list. Another calls
 * LorbeRelDiagnostics.CreateReport directly on a temporary folder tree to check which files the
 * zip takes, with and without subfolders, and that a cancelled token throws. The last two drive
 * the declined and unreachable help-desk cases through the shell and check the busy messages,
 * dialogs and log lines.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Liberation.Diagnostics.Core;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;
using LorbeRel.DiagnosticsTool.UI;
using Xunit;

namespace LorbeRel.DiagnosticsTool.Tests;

public class DiagnosticsTests
{
    private const string HelpDeskUrl = "http://localhost:8765/api/v2/";

    private static readonly string AppLogsFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorbeRel", "logs");

    [Fact]
    public async Task SendDiagnostics_UploadsTheReportAndShowsTheTicketNumber()
    {
        // A fresh Guid folder for uploads keeps zips from earlier runs out of the Single() lookup
        // below.
        var server = new HelpDeskServer.HelpDeskServer(HelpDeskUrl, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        server.Start();
        // The log goes into the real per-user logs folder because the report entry is matched on
        // that path, and the finally block deletes it again.
        Directory.CreateDirectory(AppLogsFolder);
        File.WriteAllText(Path.Combine(AppLogsFolder, "app-test.log"), "app log line");
        try
        {
            // Both passes share one server, so the ticket assertion expects 1 on the first pass
            // and 2 on the second and rests on the server numbering tickets in order.
            foreach (bool includeInstalledApps in new[] { false, true })
            {
                // DialogAnswers copies this flag onto the warning dialog before answering it,
                // which is how the choice reaches the job.
                var app = new Harness { Dialogs = { IncludeInstalledApps = includeInstalledApps } };
                app.Shell.Diagnostics.SendDiagnostics();
                await app.NotBusy();

                // The ticket popup must be the last dialog shown, after the warning.
                var popup = Assert.IsType<ReportSentPopupViewModel>(app.Dialogs.Shown.Last());
                Assert.Equal(includeInstalledApps ? 2 : 1, popup.TicketNumber);
                // Single() needs exactly one zip, which holds only because each pass deletes the
                // uploads folder before the next.
                using (var zip = ZipFile.OpenRead(Directory.GetFiles(server.UploadsFolder, "*.zip", SearchOption.AllDirectories).Single()))
                {
                    // The entry is matched on the end of its path, so any root the report puts in
                    // front of it is accepted.
                    var entry = zip.Entries.Single(e => e.FullName.EndsWith("LorbeRel/logs/app-test.log"));
                    Assert.Equal("app log line", new StreamReader(entry.Open()).ReadToEnd());
                    Assert.Equal(includeInstalledApps, zip.GetEntry("installed-apps.txt") != null);
                }

                // Deleting the folder here also empties it for the next pass's Single() lookup.
                Directory.Delete(server.UploadsFolder, true);
            }
        }
        finally
        {
            server.Stop();
            File.Delete(Path.Combine(AppLogsFolder, "app-test.log"));
        }
    }

    [Fact]
    public void Report_TakesEachWantedFileOnceAndHonoursTheToken()
    {
        // The tree gives logs a.log, b.txt and sub/c.nwl, and gives temp a setup log and
        // other.log, of which only the setup log is expected in the report.
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        string logs = Path.Combine(root, "logs");
        string temp = Path.Combine(root, "temp");
        foreach (string file in new[] { "logs/a.log", "logs/b.txt", "logs/sub/c.nwl", "temp/LorbeRel-setup.log", "temp/other.log" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
            File.WriteAllText(Path.Combine(root, file), file);
        }

        string missing = Path.Combine(root, "missing");
        // The other folder arguments point at a path that doesn't exist, so the report must skip
        // them without failing.
        var diagnostics = new LorbeRelDiagnostics(logs, missing, temp, missing, Path.Combine(root, "out"), missing, missing);
        string[] Entries(bool enumerateSubFolders)
        {
            // The missing folder is listed next to logs, and the expected entries show that it
            // adds nothing.
            var settings = new DiagnosticsSettings { FoldersPaths = new[] { logs, missing }, EnumerateSubFolders = enumerateSubFolders };
            using var zip = ZipFile.OpenRead(diagnostics.CreateReport(settings, CancellationToken.None));
            return zip.Entries.Select(entry => Path.GetFileName(entry.FullName)).OrderBy(name => name).ToArray();
        }

        // Without subfolders, c.nwl under logs/sub is left out, and each name appears once in the
        // sorted list.
        Assert.Equal(new[] { "a.log", "b.txt", "LorbeRel-setup.log" }, Entries(false));
        Assert.Equal(new[] { "a.log", "b.txt", "c.nwl", "LorbeRel-setup.log" }, Entries(true));
        // A token that is already cancelled must make CreateReport throw rather than return a
        // path.
        Assert.Throws<OperationCanceledException>(() => diagnostics.CreateReport(new DiagnosticsSettings { FoldersPaths = new[] { logs } }, new CancellationToken(true)));
    }

    [Fact]
    public async Task SendDiagnostics_Declined_SendsNothingAndEndsNotBusy()
    {
        var app = new Harness { Dialogs = { Send = false } };

        app.Shell.Diagnostics.SendDiagnostics();
        // Declining ends the job after a single message, so NotBusy waits for a count of one.
        await app.NotBusy(1);

        // The only message is not-busy; no busy message comes before it.
        Assert.Equal(new[] { false }, app.BusyMessages);
        Assert.IsType<DiagnosticsWarningViewModel>(app.Dialogs.Shown.Single());
        Assert.False(app.Shell.ShowOverlay);
    }

    [Fact]
    public async Task SendDiagnostics_HelpDeskDown_LogsTheFailure()
    {
        // No server is started, so the send fails and the test expects the failure as an Info line
        // in the log panel.
        var app = new Harness();

        app.Shell.Diagnostics.SendDiagnostics();
        await app.NotBusy();

        Assert.Contains("Info: Failed to send diagnostics", app.Shell.Log.Items);
    }
}
