// Stand-in for Prism and DryIoc (not served here): the Prism.Ioc container abstraction, handed on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Prism.Ioc
{
    /// <summary>
    /// Prism's container registry and provider contracts, implemented by DryIocContainerExtension
    /// over Microsoft.Extensions.DependencyInjection instead of DryIoc. The extension registers
    /// itself under its three Prism interfaces, and named registrations become keyed services.
    /// Resolve with parameters builds the type through ActivatorUtilities and passes the given
    /// instances to its constructor.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        bool IsRegistered(Type type);
        bool IsRegistered(Type type, string name);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
        object Resolve(Type type, string name);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
        void FinalizeExtension();
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static T Resolve<T>(this IContainerProvider provider, params (Type Type, object Instance)[] parameters) => (T)provider.Resolve(typeof(T), parameters);

        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);
    }

    public static partial class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance) => registry.RegisterInstance(typeof(TInterface), instance);

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));

        public static bool IsRegistered<T>(this IContainerRegistry registry) => registry.IsRegistered(typeof(T));
    }
}

namespace DryIoc
{
    /// <summary>
    /// DryIoc's real IContainer has many more members; this imitation offers only the two Resolve
    /// members.
    /// </summary>
    public interface IContainer
    {
        object Resolve(Type serviceType);
        T Resolve<T>();
    }
}

namespace Prism.DryIoc
{
    public static class PrismIocExtensions
    {
        public static global::DryIoc.IContainer GetContainer(this IContainerRegistry containerRegistry) => (global::DryIoc.IContainer)containerRegistry;
    }

    // Registrations go into a ServiceCollection; the provider is built on the first Resolve and rebuilt when registrations were added since.
    public class DryIocContainerExtension : IContainerExtension, global::DryIoc.IContainer
    {
        private readonly IServiceCollection _services = new ServiceCollection();
        private IServiceProvider _provider;
        private int _builtCount = -1;

        public DryIocContainerExtension()
        {
            RegisterInstance(typeof(IContainerExtension), this);
            RegisterInstance(typeof(IContainerProvider), this);
            RegisterInstance(typeof(IContainerRegistry), this);
        }

        public global::DryIoc.IContainer Instance => this;

        private IServiceProvider Provider
        {
            get
            {
                lock (_services)
                {
                    if (_provider == null || _builtCount != _services.Count)
                    {
                        _provider = _services.BuildServiceProvider();
                        _builtCount = _services.Count;
                    }
                    return _provider;
                }
            }
        }

        public void FinalizeExtension() { }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            lock (_services) _services.AddSingleton(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            // The instance lives outside the provider so that a rebuilt provider keeps it.
            var instance = new Lazy<object>[1];
            lock (_services) _services.AddSingleton(from, sp =>
            {
                lock (instance)
                    return (instance[0] ?? (instance[0] = new Lazy<object>(() => ActivatorUtilities.CreateInstance(sp, to)))).Value;
            });
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            lock (_services) _services.AddTransient(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            lock (_services) _services.AddKeyedTransient(from, name, to);
            return this;
        }

        public bool IsRegistered(Type type)
        {
            lock (_services) return _services.Any(d => !d.IsKeyedService && d.ServiceType == type);
        }

        public bool IsRegistered(Type type, string name)
        {
            lock (_services) return _services.Any(d => d.IsKeyedService && d.ServiceType == type && Equals(d.ServiceKey, name));
        }

        public object Resolve(Type type) => Resolve(type, new (Type, object)[0]);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            var provider = Provider;
            ServiceDescriptor descriptor;
            lock (_services) descriptor = _services.LastOrDefault(d => !d.IsKeyedService && d.ServiceType == type);
            if (descriptor == null && (type.IsAbstract || type.IsInterface))
                throw new InvalidOperationException($"Unable to resolve '{type.FullName}': it is not registered.");
            if (parameters.Length == 0 && descriptor != null) return provider.GetRequiredService(type);
            var implementation = descriptor == null ? type : descriptor.ImplementationType;
            if (implementation == null) return provider.GetRequiredService(type);
            return ActivatorUtilities.CreateInstance(provider, implementation, parameters.Select(p => p.Instance).ToArray());
        }

        public object Resolve(Type type, string name) => Provider.GetRequiredKeyedService(type, name);

        public T Resolve<T>() => (T)Resolve(typeof(T));
    }
}
