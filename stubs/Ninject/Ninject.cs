// Stand-in for the Ninject package (not served by the package registry), written for this project:
// a small container with modules, Bind<T>().To<U>()/ToSelf()/ToMethod(), Get<T>(), self-binding of concrete
// classes through their greediest constructor, and [Inject] property injection. Every resolution is transient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    public interface IKernel : IResolutionRoot
    {
        void Load(params INinjectModule[] modules);
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Func<IContext, object>> _bindings = new Dictionary<Type, Func<IContext, object>>();
        private readonly object _sync = new object();

        public StandardKernel(params INinjectModule[] modules)
        {
            Load(modules);
        }

        public void Load(params INinjectModule[] modules)
        {
            foreach (var module in modules)
                module.OnLoad(this);
        }

        internal void AddBinding(Type service, Func<IContext, object> factory)
        {
            lock (_sync) _bindings[service] = factory;
        }

        public object Get(Type service)
        {
            Func<IContext, object> factory;
            lock (_sync) _bindings.TryGetValue(service, out factory);
            if (factory != null) return factory(new Context(this));
            if (service.IsAbstract || service.IsInterface || service.IsGenericTypeDefinition)
                throw new ActivationException("Error activating " + service.FullName + ": no matching bindings are available.");
            return Create(service);
        }

        internal object Create(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
                       ?? ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
                throw new ActivationException("Error activating " + type.FullName + ": no public constructor.");
            object instance = ctor.Invoke(ctor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                         .Where(p => p.CanWrite && p.IsDefined(typeof(InjectAttribute), true)))
                property.SetValue(instance, Get(property.PropertyType));
            return instance;
        }

        private class Context : IContext
        {
            public Context(IKernel kernel) { Kernel = kernel; }
            public IKernel Kernel { get; private set; }
        }
    }

    public static class ResolutionExtensions
    {
        public static T Get<T>(this IResolutionRoot root)
        {
            return (T)root.Get(typeof(T));
        }
    }
}

namespace Ninject.Syntax
{
    public interface IResolutionRoot
    {
        object Get(Type service);
    }

    public interface IBindingToSyntax<T>
    {
        void To<TImplementation>() where TImplementation : T;
        void ToSelf();
        void ToMethod(Func<IContext, T> method);
    }
}

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        private StandardKernel _kernel;

        public IKernel Kernel { get { return _kernel; } }

        public void OnLoad(IKernel kernel)
        {
            _kernel = (StandardKernel)kernel;
            Load();
        }

        public abstract void Load();

        public IBindingToSyntax<T> Bind<T>()
        {
            return new BindingBuilder<T>(_kernel);
        }

        private class BindingBuilder<T> : IBindingToSyntax<T>
        {
            private readonly StandardKernel _kernel;

            public BindingBuilder(StandardKernel kernel) { _kernel = kernel; }

            public void To<TImplementation>() where TImplementation : T
            {
                _kernel.AddBinding(typeof(T), c => _kernel.Create(typeof(TImplementation)));
            }

            public void ToSelf()
            {
                _kernel.AddBinding(typeof(T), c => _kernel.Create(typeof(T)));
            }

            public void ToMethod(Func<IContext, T> method)
            {
                _kernel.AddBinding(typeof(T), c => method(c));
            }
        }
    }
}
