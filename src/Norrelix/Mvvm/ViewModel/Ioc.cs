using System;
using System.Collections.Generic;

namespace Norrelix.Mvvm.ViewModel
{
    /// <summary>
    /// Holds one instance per type for the whole application.
    /// </summary>
    public class Ioc
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public static Ioc Instance { get; } = new Ioc();

        public static Action CloseApplication { get; set; }

        public void RegisterInstance<T>(T instance)
        {
            RegisterInstance(typeof(T), instance);
        }

        /// <summary>
        /// A later registration under the same type replaces the earlier one.
        /// </summary>
        public void RegisterInstance(Type key, object instance)
        {
            _instances[key] = instance;
        }

        public T GetInstance<T>()
        {
            return (T)_instances[typeof(T)];
        }

        public Navigator GetNavigator()
        {
            return GetInstance<Navigator>();
        }
    }
}
