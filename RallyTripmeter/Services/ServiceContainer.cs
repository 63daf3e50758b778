using System;
using System.Collections.Generic;

namespace RallyTripmeter.Services
{
    /// <summary>
    /// A small service locator. Each service is created once, when it is first resolved, and the
    /// same instance is returned after that.
    /// </summary>
    public static class ServiceContainer
    {
        private static readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        /// <summary>
        /// Stores the delegate; it is called when the service is first resolved.
        /// </summary>
        public static void Register<T>(Func<T> function)
        {
            _services[typeof(T)] = new Lazy<object>(() => function());
        }

        public static void Register<T>(T service)
        {
            _services[typeof(T)] = new Lazy<object>(() => service);
        }

        public static T Resolve<T>()
        {
            return Resolve<T>(true);
        }

        /// <summary>
        /// A service that was never registered throws when <paramref name="throwIfMissing"/> is true
        /// and gives the type's default otherwise.
        /// </summary>
        public static T Resolve<T>(bool throwIfMissing)
        {
            if (_services.TryGetValue(typeof(T), out var service))
            {
                return (T) service.Value;
            }

            if (throwIfMissing)
            {
                throw new KeyNotFoundException($"Service not registered: {typeof(T)}");
            }

            return default(T);
        }
    }
}
