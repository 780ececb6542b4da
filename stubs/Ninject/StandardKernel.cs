// Stand-in for the Ninject library (not served by NuGet): a small working kernel with only the
// binding calls the plug-in makes.
using System;
using System.Collections.Generic;

namespace Ninject
{
    public interface IKernel
    {
        IBindingToSyntax<T> Bind<T>();

        T Get<T>();
    }

    public interface IBindingToSyntax<T>
    {
        IBindingInSyntax ToMethod(Func<IKernel, T> method);

        void ToConstant(T value);
    }

    public interface IBindingInSyntax
    {
        void InSingletonScope();
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Func<object>> bindings = new Dictionary<Type, Func<object>>();

        public IBindingToSyntax<T> Bind<T>() => new Binding<T>(this);

        public T Get<T>()
        {
            Func<object> resolve;
            lock (bindings)
            {
                // An unbound type throws InvalidOperationException here; Ninject throws
                // ActivationException, or self-binds a concrete class.
                if (!bindings.TryGetValue(typeof(T), out resolve))
                    throw new InvalidOperationException($"No binding for {typeof(T).FullName}");
            }

            return (T)resolve();
        }

        private class Binding<T> : IBindingToSyntax<T>, IBindingInSyntax
        {
            private readonly StandardKernel kernel;
            private Func<IKernel, T> method;

            public Binding(StandardKernel kernel) => this.kernel = kernel;

            public IBindingInSyntax ToMethod(Func<IKernel, T> method)
            {
                this.method = method;
                Set(() => method(kernel));
                return this;
            }

            public void ToConstant(T value) => Set(() => value);

            public void InSingletonScope()
            {
                // One instance, made on the first Get; a failed attempt is tried again on the next.
                var made = false;
                T instance = default;
                Set(() =>
                {
                    lock (this)
                    {
                        if (!made)
                        {
                            instance = method(kernel);
                            made = true;
                        }

                        return instance;
                    }
                });
            }

            private void Set(Func<T> resolve)
            {
                // Binding a type again replaces the old binding here; Ninject keeps both, which
                // makes Get ambiguous.
                lock (kernel.bindings)
                    kernel.bindings[typeof(T)] = () => resolve();
            }
        }
    }
}
