using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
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
        var server = new HelpDeskServer.HelpDeskServer(HelpDeskUrl, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        server.Start();
        Directory.CreateDirectory(AppLogsFolder);
        File.WriteAllText(Path.Combine(AppLogsFolder, "app-test.log"), "app log line");
        try
        {
            foreach (bool includeInstalledApps in new[] { false, true })
            {
                var app = new Harness { Dialogs = { IncludeInstalledApps = includeInstalledApps } };
                app.Shell.Diagnostics.SendDiagnostics();
                await app.NotBusy();

                var popup = Assert.IsType<ReportSentPopupViewModel>(app.Dialogs.Shown.Last());
                Assert.Equal(includeInstalledApps ? 2 : 1, popup.TicketNumber);
                string report = Directory.GetFiles(server.UploadsFolder, "*.zip", SearchOption.AllDirectories)
                    .OrderBy(File.GetLastWriteTimeUtc).Last();
                using var zip = ZipFile.OpenRead(report);
                var entry = zip.Entries.Single(e => e.FullName.EndsWith("LorbeRel/logs/app-test.log"));
                Assert.Equal("app log line", new StreamReader(entry.Open()).ReadToEnd());
                Assert.Equal(includeInstalledApps, zip.GetEntry("installed-apps.txt") != null);
            }
        }
        finally
        {
            server.Stop();
            File.Delete(Path.Combine(AppLogsFolder, "app-test.log"));
        }
    }

    [Fact]
    public async Task SendDiagnostics_Declined_SendsNothingAndEndsNotBusy()
    {
        var app = new Harness { Dialogs = { Send = false } };

        app.Shell.Diagnostics.SendDiagnostics();
        await app.NotBusy(1);

        Assert.Equal(new[] { false }, app.BusyMessages);
        Assert.IsType<DiagnosticsWarningViewModel>(app.Dialogs.Shown.Single());
        Assert.False(app.Shell.ShowOverlay);
    }

    [Fact]
    public async Task SendDiagnostics_HelpDeskDown_LogsTheFailure()
    {
        var app = new Harness();

        app.Shell.Diagnostics.SendDiagnostics();
        await app.NotBusy();

        Assert.Contains("Info: Failed to send diagnostics", app.Shell.Log.Items);
    }
}
