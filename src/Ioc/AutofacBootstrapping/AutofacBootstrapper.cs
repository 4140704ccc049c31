/*
 * Builds an Autofac container when Caliburn.Micro calls Configure and answers Caliburn's instance
 * lookups from it. Subclasses add registrations by overriding ConfigureContainer, calling the base
 * to keep the window manager. Resolve and GetInstance read the container, so they work only after
 * Configure has run.
 */
using System;
using Autofac;
using Caliburn.Micro;

namespace LorbeRel.DiagnosticsTool.Ioc.AutofacBootstrapping
{
    /// <summary>
    /// Caliburn.Micro bootstrapper whose instances come from an Autofac container.
    /// </summary>
    public class AutofacBootstrapper : BootstrapperBase
    {
        private IContainer _container;

        protected override void Configure()
        {
            var builder = new ContainerBuilder();
            ConfigureContainer(builder);
            _container = builder.Build();
        }

        protected virtual void ConfigureContainer(ContainerBuilder builder)
        {
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
        }

        /// <summary>
        /// The key is ignored, so lookup is by type alone.
        /// </summary>
        protected override object GetInstance(Type service, string key) => _container.Resolve(service);

        protected T Resolve<T>() => _container.Resolve<T>();
    }
}
