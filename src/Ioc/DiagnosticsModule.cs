/*
 * Registers the diagnostics tool's services with an Autofac container builder and fills their
 * string constructor arguments with file and folder paths. Load runs six registration helpers:
 * dump collection, app reset, diagnostics and help-desk sending, network flush, DNS toggling and
 * logging setup. The static path helpers build locations from the entry assembly's grandparent
 * directory or from Windows special folders. They run once, while Load runs, and the resulting
 * strings are fixed into the registrations. Types registered directly with RegisterType also carry
 * SingleInstance, so the container hands out one shared instance of each.
 */
using Autofac;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using Caliburn.Micro;
using Liberation.CredentialManager.Credential;
using Liberation.Diagnostics;
using Liberation.Diagnostics.Diagnostics;
using Liberation.HelpDesk;
using Liberation.HelpDesk.Zendesk;
using Melranex.Logging;
using LorbeRel.DiagnosticsTool.Logging;
using LorbeRel.DiagnosticsTool.Logic.Diagnostics;
using LorbeRel.DiagnosticsTool.Logic.Dumps;
using LorbeRel.DiagnosticsTool.Logic.WindowsRegistry;
using LorbeRel.DiagnosticsTool.ViewModels;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.DiagnosticsTool.Ioc;

/// <summary>
/// DI module for all the services related to diagnostics
/// </summary>
public class DiagnosticsModule : Autofac.Module
{
    /// <summary>
    /// File name of the service executable; ServiceDumpStrategy receives it alone, while
    /// ServiceExeLocation joins it to the install directory.
    /// </summary>
    private static readonly string ServiceExeName = "lorberel-service.exe";

    private static readonly string AppExeName = "LorbeRel.exe";

    /// <summary>
    /// Load all the services for diagnostics
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        RegisterDumpsStrategy(builder);
        RegisterReset(builder);
        RegisterDiagnostics(builder);
        RegisterNetworkFlush(builder);
        RegisterDnsCacheOff(builder);
        RegisterLoggingConfiguration(builder);
    }

    private static void RegisterLoggingConfiguration(ContainerBuilder builder)
    {
        builder.Singletons()
            .Add<LogConfiguration>();
    }

    private static void RegisterDnsCacheOff(ContainerBuilder builder)
    {
        builder.Singletons()
            .Add<DnsToggleViewModel>();
    }

    private static void RegisterReset(ContainerBuilder builder)
    {
        // The LorbeRelAppReset callback supplies string constructor arguments by parameter name,
        // and each name must match a constructor parameter or its value is not applied. Both
        // locations are resolved against the directory found by GetCurrentExeDir.
        builder.Singletons()
            .Add<AppStarter>()
            .Add<AppReset>()
            .Add<ThreatProtectionReset>()
            .Add<MeshnetReset>()
            .Add<CredentialManager, ICredentialManager>()
            .Add<WindowsRegistryFacade, IRegistryFacade>()
            .Add<WindowsRegistryManager, IRegistryManager>()
            .Add<ServiceStarter>()
            .Add<LorbeRelAppReset>(c => c
                .WithParameter("openVpnExeName", "openvpn-lorberel")
                .WithParameter("appExeLocation", AppExeLocation())
                .WithParameter("appName", "LorbeRel")
                .WithParameter("serviceName", "lorberel-service")
                .WithParameter("serviceExeLocation", ServiceExeLocation())
                .WithParameter("threatProtectionServiceName", "nordsec-threatprotection-service")
                .WithParameter("packetDivertName", "NDivert"));
            
    }

    private static void RegisterDumpsStrategy(ContainerBuilder builder)
    {
        builder.Singletons()
            .Add<FileCompressor>()
            .Add<DumpRegistry>()
            .Add<DirectoryWatcher>()
            .Add<DumpManager>()
            .Add<DumpCompressionManager>();

        // Both dump strategies get the same DumpsFolder path, but the app strategy receives the
        // full executable path while the service strategy receives only the file name.
        builder.RegisterType<AppDumpStrategy>()
            .WithParameter("dumpsFolder", DumpsFolder())
            .WithParameter("appExeLocation", AppExeLocation())
            .SingleInstance();
        builder.RegisterType<ServiceDumpStrategy>()
            .WithParameter("dumpsFolder", DumpsFolder())
            .WithParameter("serviceExeName", ServiceExeName)
            .SingleInstance();
    }

    private static void RegisterDiagnostics(ContainerBuilder builder)
    {
        // Seven folders are passed by name: per-user ones under LocalApplicationData, machine-wide
        // logs under CommonApplicationData, the Windows Temp folder, and the Diagnostics folder
        // under the install directory.
        builder.RegisterType<LorbeRelDiagnostics>()
            .WithParameter("appLogsFolder", AppLogsFolder())
            .WithParameter("serviceLogsFolder", ServiceLogsFolder())
            .WithParameter("userTempFolder", TempFolder())
            .WithParameter("systemTempFolder", SystemTempFolder())
            .WithParameter("diagnosticsFolder", DiagnosticsFolder())
            .WithParameter("lorbeRelLocalDataFolder", LocalDataFolder())
            .WithParameter("updaterLogsFolder", UpdaterLogsFolder())
            .SingleInstance();
        // One HttpClient is created here while Load runs and handed to the single ZendeskApi
        // instance, so every help-desk request shares it. A malformed HelpDeskBaseUrl resource
        // makes the Uri constructor throw here, during container setup.
        builder.RegisterType<ZendeskApi>().As<IHelpDesk>()
            .WithParameter(
                "client",
                new HttpClient
                {
                    BaseAddress = new Uri(Properties.Resources.HelpDeskBaseUrl)
                })
            .SingleInstance();
        builder.Singletons()
            .Add<HelpDeskClient, IHelpDeskClient>()
            .Add<SendDiagnosticsStrategy>();
    }

    private static void RegisterNetworkFlush(ContainerBuilder builder)
    {
        builder.Singletons()
            .Add<NetworkFlush>();
    }

    private static string DiagnosticsFolder()
    {
        // The result ends with a separator; for example, an install directory of C:\Apps gives
        // C:\Apps\Diagnostics\.
        return Path.Combine(GetCurrentExeDir(), "Diagnostics\\");
    }

    private static string DumpsFolder()
    {
        return Path.Combine(GetCurrentExeDir(), "Dumps\\");
    }

    private static string AppExeLocation()
    {
        return Path.Combine(GetCurrentExeDir(), AppExeName);
    }

    private static string ServiceExeLocation()
    {
        return Path.Combine(GetCurrentExeDir(), ServiceExeName);
    }

    private static string ServiceLogsFolder()
    {
        // Service logs sit under the machine-wide CommonApplicationData folder rather than the
        // user's, giving <CommonApplicationData>\LorbeRel\logs.
        string programDataFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.CommonApplicationData);
        return Path.Combine(programDataFolder, "LorbeRel", "logs");
    }

    private static string AppLogsFolder()
    {
        return Path.Combine(LocalDataFolder(), "logs");
    }

    private static string LocalDataFolder()
    {
        string localAppDataFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData);
        return Path.Combine(localAppDataFolder, "LorbeRel");
    }

    private static string TempFolder()
    {
        // Although the variable has the same name as in LocalDataFolder, this method returns the
        // user's Temp folder, <LocalApplicationData>\Temp.
        string localAppDataFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData);
        return Path.Combine(localAppDataFolder, "Temp");
    }

    private static string SystemTempFolder()
    {
        string windowsFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.Windows);
        return Path.Combine(windowsFolder, "Temp");
    }

    private static string UpdaterLogsFolder()
    {
        string programDataFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.CommonApplicationData);
        return Path.Combine(programDataFolder, "MelranexUpdater", "logs");
    }

    /// <summary>
    /// Takes the directory of the entry assembly's file and then that directory's parent. For
    /// example, an entry assembly at C:\Apps\Tool\diag.exe yields C:\Apps, where the executables
    /// and the Dumps and Diagnostics folders are resolved. The null-forgiving operator assumes
    /// GetEntryAssembly returns an assembly.
    /// </summary>
    private static string GetCurrentExeDir()
    {
        return Path.GetDirectoryName(
            Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location));
    }
}
