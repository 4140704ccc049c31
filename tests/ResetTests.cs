/*
 * Tests the app reset job through the shell. The success test creates the app's data folder, a key
 * under the user's Software key, an app exe and a running process named like the app. It then
 * expects settings.json removed but the logs kept, the key gone, the process ended, the service
 * stopped and started, and the state Complete. The failure test removes the exe and expects an
 * error line and the Failed state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using LorbeRel.DiagnosticsTool.ViewModels.Enums;
using Microsoft.Win32;
using Xunit;

namespace LorbeRel.DiagnosticsTool.Tests;

public class ResetTests
{
    private static readonly string DataFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorbeRel");

    // The app's exe, where DiagnosticsModule places it for the test exe.
    private static readonly string AppExe = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(ResetTests).Assembly.Location)), "LorbeRel.exe");

    [Fact]
    public async Task AppReset_RemovesTheAppsDataAndRestartsIt()
    {
        Directory.CreateDirectory(Path.Combine(DataFolder, "logs"));
        File.WriteAllText(Path.Combine(DataFolder, "settings.json"), "{}");
        File.WriteAllText(Path.Combine(DataFolder, "logs", "app.log"), "log");
        Registry.SetValue(@"HKEY_CURRENT_USER\Software\LorbeRel", "Token", "secret");
        // The exe is written as a shell script and marked executable, so the job can start it on
        // this host.
        File.WriteAllText(AppExe, "#!/bin/sh\n");
        Process.Start("chmod", $"+x {AppExe}").WaitForExit();
        string runningApp = Path.Combine(Path.GetTempPath(), "LorbeRel");
        // A copy of sleep named like the app runs for 60 seconds, giving the job a live process to
        // end.
        File.Copy("/bin/sleep", runningApp, true);
        var process = Process.Start(runningApp, "60");
        var app = new Harness();

        app.Shell.AppReset.AppReset();
        await app.NotBusy();

        Assert.True(File.Exists(Path.Combine(DataFolder, "logs", "app.log")));
        Assert.False(File.Exists(Path.Combine(DataFolder, "settings.json")));
        Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\LorbeRel"));
        Assert.True(process.HasExited);
        Assert.Contains("Info: sc stop lorberel-service", app.Shell.Log.Items);
        // Starting the service must be the second-to-last log line, with exactly one line after
        // it.
        Assert.Equal("Info: sc start lorberel-service", app.Shell.Log.Items[app.Shell.Log.Items.Count - 2]);
        Assert.Equal(CurrentDiagnosticsState.Complete, app.Shell.Log.CurrentDiagnosticsState);
        Assert.All(app.ButtonsEnabled, Assert.True);
    }

    [Fact]
    public async Task AppReset_FailingStep_LogsAnErrorAndEndsNotBusy()
    {
        // Removing the exe makes a reset step fail, which must be logged and still end not busy.
        File.Delete(AppExe);
        var app = new Harness();

        app.Shell.AppReset.AppReset();
        await app.NotBusy();

        Assert.Contains("Error: App reset failed", app.Shell.Log.Items);
        Assert.Equal(CurrentDiagnosticsState.Failed, app.Shell.Log.CurrentDiagnosticsState);
    }
}
