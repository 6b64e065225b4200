// Stand-in for AppService's service locator: the services the program registers at start, by type.
using System;
using System.Collections.Generic;

namespace AppService.Core
{
    public static class IoC
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (Services)
            {
                Services[typeof(T)] = service;
            }
        }

        /// <summary>The registered service, or null when none is registered.</summary>
        public static T Get<T>()
        {
            lock (Services)
            {
                return Services.TryGetValue(typeof(T), out var service) ? (T)service : default(T);
            }
        }
    }
}
