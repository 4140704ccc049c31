/*
 * Starts the WPF application through an Autofac-backed Caliburn.Micro bootstrapper. The
 * bootstrapper registers the tool's two modules. On startup it initializes the sandbox assembly
 * cache and runs the single-instance check. It then adds TLS 1.1 and 1.2 to outgoing connections,
 * configures logging and shows ShellViewModel as the root view. Unhandled dispatcher exceptions
 * are logged and marked handled.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Autofac;
using Liberation.Configuration;
using Liberation.OS;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.DiagnosticsTool.ViewModels;
using System.Net;
using System.Reflection;
using System.Windows.Threading;
using LorbeRel.DiagnosticsTool.Ioc;
using LorbeRel.DiagnosticsTool.Ioc.AutofacBootstrapping;
using LorbeRel.DiagnosticsTool.Logging;
using LorbeRel.DiagnosticsTool.Properties;
using LorbeRel.DiagnosticsTool.UI;
using LorbeRel.DiagnosticsTool.ViewModels.Enums;

namespace LorbeRel.DiagnosticsTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        public App()
        {
            InitializeComponent();
        }
    }

    public class AppBootstrapper : AutofacBootstrapper
    {
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        public AppBootstrapper()
        {
            Initialize();
        }

        protected override void ConfigureContainer(ContainerBuilder builder)
        {
            base.ConfigureContainer(builder);
            builder.RegisterModule<DiagnosticsToolModelsModule>();
            builder.RegisterModule<DiagnosticsModule>();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            base.OnStartup(sender, e);
            SandboxAssembliesCache.Initialize(Assembly.GetEntryAssembly(), Process.GetCurrentProcess().MainModule.FileName);
            // The single-instance check runs before logging and the shell are set up, and it is
            // keyed by the window title and a fixed identifier string.
            SingleInstanceHelper.EnsureSingleAppInstance(Resources.MainWindowTitle, "{B85F6E48-A989-47E3-9092-D5C7466819DF}");
            // The |= adds TLS 1.1 and 1.2 to whatever protocols are already enabled rather than
            // replacing them.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // Logging is configured before any view model is resolved or shown.
            EnableLogging();
            Resolve<ShellViewModel>();
            DisplayRootViewForAsync<ShellViewModel>();
        }

        private void EnableLogging()
        {
            Resolve<LogConfiguration>().CreateConfiguration();
        }

        protected override System.Collections.Generic.IEnumerable<Assembly> SelectAssemblies()
        {
            // Caliburn.Micro searches only these assemblies when matching views to view models:
            // this one and the one holding DiagnosticsWarningViewModel.
            return new Assembly[]
            {
                Assembly.GetExecutingAssembly(),
                Assembly.GetAssembly(typeof(DiagnosticsWarningViewModel)),
            };
        }

        protected override void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            base.OnUnhandledException(sender, e);
            _logger.Error("Unhandled exception occurred", e.Exception);
            // Marking the exception handled keeps WPF from shutting the application down after it
            // has been logged.
            e.Handled = true;
        }
    }
}
