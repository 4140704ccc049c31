/*
 * Tests the app and service dump jobs through the shell. The signal is the DumpFolder value under
 * the Windows Error Reporting LocalDumps key for each exe. While a job waits it sets that value,
 * the test writes a .dmp into the folder, and the test then expects a zip beside it and the value
 * removed. One test checks that a second click cancels the wait and that a later run sets the
 * value again.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;

namespace LorbeRel.DiagnosticsTool.Tests;

public class DumpTests
{
    private const string LocalDumpsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\";

    /// <summary>
    /// Gives null while the exe has no LocalDumps subkey or DumpFolder value, and that is how these
    /// tests tell that no job is waiting.
    /// </summary>
    private static string DumpFolder(string exeName) => (string)Registry.GetValue(LocalDumpsKey + exeName, "DumpFolder", null);

    [Fact]
    public async Task AppDump_CompressesTheDumpThatWindowsErrorReportingWrites()
    {
        var app = new Harness();

        app.Shell.AppDump.CreateAppDump();
        await Harness.Until(() => DumpFolder("LorbeRel.exe") != null);
        // While waiting, only the app dump button stays enabled so a second click can cancel. The
        // order is send, reset, app dump, service dump, network flush and DNS toggle.
        Assert.Equal(new[] { false, false, true, false, false, false }, app.ButtonsEnabled);
        string dump = Path.Combine(DumpFolder("LorbeRel.exe"), Guid.NewGuid() + ".dmp");
        // A .dmp file appearing in the watched folder is what lets the job go on to compress it.
        File.WriteAllText(dump, "dump");
        await app.NotBusy();

        Assert.True(File.Exists(Path.ChangeExtension(dump, ".zip")));
        Assert.False(File.Exists(dump));
        Assert.Null(DumpFolder("LorbeRel.exe"));
        Assert.All(app.ButtonsEnabled, Assert.True);
    }

    [Fact]
    public async Task AppDump_SecondClickCancelsAndTheNextRunWaitsAgain()
    {
        var app = new Harness();

        app.Shell.AppDump.CreateAppDump();
        await Harness.Until(() => DumpFolder("LorbeRel.exe") != null);
        app.Shell.AppDump.CreateAppDump();
        // The cancel is seen through its log line, after which the registry value must already be
        // gone.
        await Harness.Until(() => app.Shell.Log.Items.Contains("Info: Dump writting was cancelled"));
        Assert.Null(DumpFolder("LorbeRel.exe"));

        app.Shell.AppDump.CreateAppDump();
        // The fixed delay gives the new run time to set the value again. The final click cancels
        // it so that no value is left for later tests.
        await Task.Delay(1000);
        Assert.True(app.Shell.AppDump.DumpingApp);
        Assert.NotNull(DumpFolder("LorbeRel.exe"));
        app.Shell.AppDump.CreateAppDump();
        await Harness.Until(() => DumpFolder("LorbeRel.exe") == null);
    }

    [Fact]
    public async Task ServiceDump_CompressesTheServiceDump()
    {
        var app = new Harness();

        app.Shell.ServiceDump.CreateServiceDump();
        await Harness.Until(() => DumpFolder("lorberel-service.exe") != null);
        string dump = Path.Combine(DumpFolder("lorberel-service.exe"), Guid.NewGuid() + ".dmp");
        File.WriteAllText(dump, "dump");
        await app.NotBusy();

        Assert.True(File.Exists(Path.ChangeExtension(dump, ".zip")));
        // The value is cleared once the service dump is compressed, as it is for the app.
        Assert.Null(DumpFolder("lorberel-service.exe"));
        Assert.Contains(app.Shell.Log.Items, line => line.StartsWith("Info: Dump file was saved to"));
    }
}
