using System;
using System.Collections.Generic;

namespace DraneRex.Shared.Helpers
{
    /// <summary>
    /// Maps an interface to the platform factory registered for it. The factory runs on the first
    /// Resolve, and that one instance is handed out from then on.
    /// </summary>
    public static class ServiceContainer
    {
        private static readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Func<T> factory) where T : class
        {
            lock (_services)
            {
                _services[typeof(T)] = new Lazy<object>(() => factory());
            }
        }

        public static T Resolve<T>() where T : class
        {
            lock (_services)
            {
                return (T)_services[typeof(T)].Value;
            }
        }
    }
}
