// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: the IoC container. Registrations are transient types, factories, singletons, lazy
// singletons and open generics (ILogger<> -> Logger<>). Types are built by constructor
// injection: the public constructor with the most parameters that can all be resolved.
// Resolving a type that was never registered throws; IoCConstruct builds any concrete class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Holds only resolve, construct and register members in this stub, while MvvmCross's
    /// IMvxIoCProvider also has others, such as CreateChildContainer and CallbackWhenRegistered.
    /// </summary>
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);

        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type tFrom, Type tTo);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message, Exception inner = null) : base(message, inner) { }
    }

    public static class MvxIoCProvider
    {
        // Creates a fresh container, registers it as IMvxIoCProvider and makes it Mvx.IoCProvider.
        public static IMvxIoCProvider Initialize()
        {
            // Takes no options in this stub, while MvvmCross's Initialize accepts an optional
            // IMvxIocOptions.
            var container = new MvxIoCContainer();
            container.RegisterSingleton<IMvxIoCProvider>(container);
            Mvx.IoCProvider = container;
            return container;
        }
    }

    public static class MvxIoCExtensions
    {
        public static void LazyConstructAndRegisterSingleton<TInterface, TParameter1, TParameter2>(
            this IMvxIoCProvider ioc, Func<TParameter1, TParameter2, TInterface> constructor)
            where TInterface : class where TParameter1 : class where TParameter2 : class
        {
            ioc.LazyConstructAndRegisterSingleton(() => constructor(ioc.Resolve<TParameter1>(), ioc.Resolve<TParameter2>()));
        }
    }

    public class MvxIoCContainer : IMvxIoCProvider
    {
        private interface IResolver
        {
            object Resolve();
        }

        private sealed class SingletonResolver : IResolver
        {
            private readonly object _instance;
            public SingletonResolver(object instance) => _instance = instance;
            public object Resolve() => _instance;
        }

        private sealed class FactoryResolver : IResolver
        {
            private readonly Func<object> _factory;
            public FactoryResolver(Func<object> factory) => _factory = factory;
            public object Resolve() => _factory();
        }

        // Built on the first Resolve, once, under a lock; a failed build is retried next time.
        private sealed class LazySingletonResolver : IResolver
        {
            private readonly Type _registeredType;
            private readonly object _lock = new object();
            private Func<object> _factory;
            private object _instance;
            private bool _building;

            public LazySingletonResolver(Type registeredType, Func<object> factory)
            {
                _registeredType = registeredType;
                _factory = factory;
            }

            public object Resolve()
            {
                var instance = Volatile.Read(ref _instance);
                if (instance != null)
                    return instance;
                lock (_lock)
                {
                    if (_instance != null)
                        return _instance;
                    if (_building)
                        throw new MvxIoCResolveException($"Circular dependency while building the singleton {_registeredType.FullName}");
                    _building = true;
                    try
                    {
                        var built = _factory() ?? throw new MvxIoCResolveException($"The factory for {_registeredType.FullName} returned null");
                        Volatile.Write(ref _instance, built);
                        _factory = null;
                        return built;
                    }
                    finally
                    {
                        _building = false;
                    }
                }
            }
        }

        private readonly object _lock = new object();
        private readonly Dictionary<Type, IResolver> _resolvers = new Dictionary<Type, IResolver>();
        private readonly Dictionary<Type, Type> _openGenerics = new Dictionary<Type, Type>();

        [ThreadStatic] private static HashSet<Type> t_constructing;

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _resolvers.ContainsKey(type)
                       || (type.IsConstructedGenericType && _openGenerics.ContainsKey(type.GetGenericTypeDefinition()));
            }
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
                throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}: it is not registered");
            return resolved;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var obj);
            resolved = (T)obj;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            IResolver resolver;
            Type openImplementation = null;
            lock (_lock)
            {
                if (!_resolvers.TryGetValue(type, out resolver)
                    && type.IsConstructedGenericType)
                    _openGenerics.TryGetValue(type.GetGenericTypeDefinition(), out openImplementation);
            }

            if (resolver != null)
            {
                resolved = resolver.Resolve();
                return true;
            }
            if (openImplementation != null)
            {
                resolved = IoCConstruct(openImplementation.MakeGenericType(type.GenericTypeArguments));
                return true;
            }
            resolved = null;
            return false;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
                throw new MvxIoCResolveException($"Cannot construct {type.FullName}: it is not a concrete type");

            var constructing = t_constructing ??= new HashSet<Type>();
            if (!constructing.Add(type))
                throw new MvxIoCResolveException($"Circular dependency while constructing {type.FullName}");
            try
            {
                var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                    ?? throw new MvxIoCResolveException(
                        $"Cannot construct {type.FullName}: no public constructor whose parameters are all registered");

                var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    throw new MvxIoCResolveException($"Constructor of {type.FullName} failed: {e.InnerException.Message}", e.InnerException);
                }
            }
            finally
            {
                constructing.Remove(type);
            }
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Set(typeof(TInterface), new FactoryResolver(constructor));

        public void RegisterType(Type tFrom, Type tTo)
        {
            if (tFrom.IsGenericTypeDefinition)
            {
                if (!tTo.IsGenericTypeDefinition)
                    throw new ArgumentException($"{tFrom.FullName} is an open generic type, so {tTo.FullName} must be one too");
                lock (_lock)
                {
                    _resolvers.Remove(tFrom);
                    _openGenerics[tFrom] = tTo;
                }
                return;
            }
            if (!tFrom.IsAssignableFrom(tTo))
                throw new ArgumentException($"{tTo.FullName} does not implement {tFrom.FullName}");
            Set(tFrom, new FactoryResolver(() => IoCConstruct(tTo)));
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => Set(typeof(TInterface), new SingletonResolver(theObject ?? throw new ArgumentNullException(nameof(theObject))));

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => Set(typeof(TInterface), new LazySingletonResolver(typeof(TInterface), theConstructor));

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Set(typeof(TInterface), new LazySingletonResolver(typeof(TInterface), () => IoCConstruct(typeof(TType))));

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Set(typeof(TInterface), new LazySingletonResolver(typeof(TInterface), constructor));

        // A later registration of the same type replaces the earlier one.
        private void Set(Type type, IResolver resolver)
        {
            lock (_lock)
            {
                _resolvers[type] = resolver;
            }
        }
    }
}
