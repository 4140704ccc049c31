/*
 * Holds a string helper and a small fluent API for Autofac: Singletons returns a
 * SingletonRegistrations whose Add calls each register a type as a single instance on the same
 * builder and return it for chaining.
 */
using System;
using Autofac;
using Autofac.Builder;

namespace LorbeRel.Shared
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
    }
}

namespace LorbeRel.Shared.Extensions.Autofac
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Registers the types added through the result as single instances.
        /// </summary>
        public static SingletonRegistrations Singletons(this ContainerBuilder builder) => new(builder);
    }

    public class SingletonRegistrations
    {
        private readonly ContainerBuilder _builder;

        public SingletonRegistrations(ContainerBuilder builder) => _builder = builder;

        public SingletonRegistrations Add<T>() => Add<T>(_ => { });

        /// <summary>
        /// As&lt;TService&gt; replaces the type's own service, so Add&lt;EventAggregator,
        /// IEventAggregator&gt;() makes only IEventAggregator resolvable, not EventAggregator
        /// itself.
        /// </summary>
        public SingletonRegistrations Add<TImplementation, TService>()
            where TImplementation : TService =>
            Add<TImplementation>(registration => registration.As<TService>());

        public SingletonRegistrations Add<T>(
            Action<IRegistrationBuilder<T, ConcreteReflectionActivatorData, SingleRegistrationStyle>> configure)
        {
            // SingleInstance is applied before configure runs, so every Add overload gets it.
            configure(_builder.RegisterType<T>().SingleInstance());
            return this;
        }
    }
}
