using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC
{
    /// <summary>
    /// The application's container. A type may be registered several times: Create gives the
    /// latest registration, CreateAll one object per registration. Registered classes are built
    /// through the public constructor with the most parameters that the container can all supply
    /// (an optional parameter it cannot supply takes its default); each Create builds a new
    /// object unless the registration is an instance or a singleton.
    /// </summary>
    public class InversionOfControlWrapper
    {
        private static readonly InversionOfControlWrapper Instance = new InversionOfControlWrapper();

        private readonly Dictionary<Type, List<Func<object, object>>> _registrations = new Dictionary<Type, List<Func<object, object>>>();
        private readonly object _lock = new object();

        public static InversionOfControlWrapper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// TInterface is built as a new TImplementation on every Create.
        /// </summary>
        public void Register<TInterface, TImplementation>() where TImplementation : TInterface
        {
            Add(typeof(TInterface), arg => Build(typeof(TImplementation)));
        }

        /// <summary>
        /// TInterface is built as one TImplementation, on the first Create, and shared after that.
        /// </summary>
        public void RegisterSingleton<TInterface, TImplementation>() where TImplementation : TInterface
        {
            object instance = null;
            var instanceLock = new object();
            Add(typeof(TInterface), arg =>
            {
                lock (instanceLock)
                {
                    return instance ?? (instance = Build(typeof(TImplementation)));
                }
            });
        }

        /// <summary>
        /// TInterface is built by the factory from the argument given to Create&lt;TArg, TInterface&gt;.
        /// </summary>
        public void Register<TArg, TInterface>(Func<TArg, TInterface> factory)
        {
            Add(typeof(TInterface), arg => factory((TArg)arg));
        }

        /// <summary>
        /// Every Create of T gives this object.
        /// </summary>
        public void RegisterInstance<T>(T instance)
        {
            Add(typeof(T), arg => instance);
        }

        public T Create<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        public TInterface Create<TArg, TInterface>(TArg arg)
        {
            return (TInterface)Resolve(typeof(TInterface), arg);
        }

        /// <summary>
        /// One object per registration of T, in registration order; empty when T is not registered.
        /// </summary>
        public IEnumerable<T> CreateAll<T>()
        {
            return GetFactories(typeof(T)).Select(factory => (T)factory(null)).ToList();
        }

        private void Add(Type type, Func<object, object> factory)
        {
            lock (_lock)
            {
                List<Func<object, object>> factories;
                if (!_registrations.TryGetValue(type, out factories))
                {
                    factories = new List<Func<object, object>>();
                    _registrations[type] = factories;
                }

                factories.Add(factory);
            }
        }

        private List<Func<object, object>> GetFactories(Type type)
        {
            lock (_lock)
            {
                List<Func<object, object>> factories;
                return _registrations.TryGetValue(type, out factories) ? factories.ToList() : new List<Func<object, object>>();
            }
        }

        private bool IsRegistered(Type type)
        {
            lock (_lock)
            {
                return _registrations.ContainsKey(type);
            }
        }

        private object Resolve(Type type, object arg)
        {
            var factory = GetFactories(type).LastOrDefault();
            if (factory == null)
            {
                throw new InvalidOperationException("No registration for " + type.FullName);
            }

            return factory(arg);
        }

        private object Build(Type type)
        {
            var constructor = type.GetConstructors()
                .Where(c => c.GetParameters().All(p => IsRegistered(p.ParameterType) || p.HasDefaultValue))
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
            {
                throw new InvalidOperationException("No constructor of " + type.FullName + " has parameters that are all registered");
            }

            var arguments = constructor.GetParameters()
                .Select(p => IsRegistered(p.ParameterType) ? Resolve(p.ParameterType, null) : p.DefaultValue)
                .ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException exception)
            {
                // The constructor's own exception is passed on, with its stack trace.
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }
    }
}
