// Stand-in for the maker's utility library: the IoC container a plug-in registers its implementations in.
// Each registration is created once, on its first Resolve.
using System;
using System.Collections.Generic;

namespace Evritra.Modern.Utilities.Patterns.Ioc
{
    public class InstanceContainer
    {
        private static readonly InstanceContainer _instance = new InstanceContainer();
        private readonly Dictionary<Type, Lazy<object>> _registrations = new Dictionary<Type, Lazy<object>>();

        public static InstanceContainer GetInstance()
        {
            return _instance;
        }

        public void Register<T>(Func<T> factory) where T : class
        {
            lock (_registrations)
                _registrations[typeof(T)] = new Lazy<object>(() => factory());
        }

        public T Resolve<T>()
        {
            Lazy<object> registration;
            lock (_registrations)
            {
                if (!_registrations.TryGetValue(typeof(T), out registration))
                    throw new InvalidOperationException("Nothing is registered for " + typeof(T).FullName);
            }
            return (T)registration.Value;
        }
    }
}
