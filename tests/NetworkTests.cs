/*
 * Tests the network jobs through the shell. The flush must log each command line in the order it
 * runs, and turning the DNS cache off must change the Dnscache service's Start value from 2 to 4
 * and log a restart notice; both must leave every button enabled.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;

namespace LorbeRel.DiagnosticsTool.Tests;

public class NetworkTests
{
    [Fact]
    public async Task NetworkFlush_LogsEachCommandInOrder()
    {
        var app = new Harness();

        app.Shell.NetworkFlush.NetworkFlush();
        await app.NotBusy();

        // Exactly these five lines are expected, in this order, with nothing else in the panel.
        Assert.Equal(
            new[] { "ipconfig /release", "ipconfig /renew", "ipconfig /flushdns", "netsh winsock reset", "netsh int ip reset" }.Select(line => "Info: " + line),
            app.Shell.Log.Items);
        Assert.All(app.ButtonsEnabled, Assert.True);
    }

    [Fact]
    public async Task DnsCacheTurnOff_DisablesTheDnsCacheService()
    {
        // Start is set to 2 first, so the value of 4 checked afterwards can only come from the
        // job.
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache", "Start", 2);
        var app = new Harness();

        app.Shell.DnsToggle.DnsCacheTurnOff();
        await app.NotBusy();

        Assert.Equal(4, Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache", "Start", null));
        Assert.Contains("Info: DNS caching was turned off. Please restart your device.", app.Shell.Log.Items);
        Assert.All(app.ButtonsEnabled, Assert.True);
    }
}
