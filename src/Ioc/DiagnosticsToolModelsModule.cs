/*
 * Registers the event aggregator and the view models with Autofac, and makes each component that
 * implements IHandle<> subscribe itself to the aggregator once built. Load adds the registrations;
 * Autofac then calls AttachToComponentRegistration for each registration, and for handler types it
 * adds a step to that registration's activation pipeline.
 */
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using Autofac.Core.Resolving.Pipeline;
using Caliburn.Micro;
using LorbeRel.DiagnosticsTool.UI;
using LorbeRel.DiagnosticsTool.ViewModels;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.DiagnosticsTool.Ioc;

/// <summary>
/// DI module for the event aggregator and the view models
/// </summary>
public class DiagnosticsToolModelsModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.Singletons()
            .Add<EventAggregator, IEventAggregator>()
            .Add<ShellViewModel>()
            .Add<DiagnosticsViewModel>()
            .Add<AppResetViewModel>()
            .Add<AppDumpViewModel>()
            .Add<ServiceDumpViewModel>()
            .Add<NetworkFlushViewModel>()
            .Add<LogViewModel>()
            .Add<ReportSentPopupViewModel>();
        // Without SingleInstance this uses Autofac's default of one new instance per resolve, so
        // each warning dialog gets a fresh model.
        builder.RegisterType<DiagnosticsWarningViewModel>();
    }

    /// <summary>
    /// Subscribes every message handler that the container creates, in any module, to the aggregator.
    /// </summary>
    protected override void AttachToComponentRegistration(IComponentRegistryBuilder componentRegistry, IComponentRegistration registration)
    {
        // LimitType is the concrete type the activator builds, so the check sees the
        // implementation's interfaces, not only the service it is exposed as.
        bool isHandler = registration.Activator.LimitType.GetInterfaces()
            .Any(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IHandle<>));
        if (isHandler)
        {
            registration.PipelineBuilding += (_, pipeline) => pipeline.Use(PipelinePhase.Activation, (context, next) =>
            {
                // next runs first so that context.Instance holds the built object before it is
                // subscribed.
                next(context);
                // SubscribeOnPublishedThread has the aggregator call the handler on the
                // publisher's thread.
                context.Resolve<IEventAggregator>().SubscribeOnPublishedThread(context.Instance);
            });
        }
    }
}
