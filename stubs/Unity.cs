// Stand-in for the host's Unity 2 (Microsoft.Practices.Unity): a thin facade that hands every
// registration and resolution on to the container of the served Unity 5.11.10 package (namespace Unity).
using System;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Unlike Unity 2's IUnityContainer, this interface declares no registration or resolution
    /// members, and the extension methods below hand those calls to Inner, so the wrapped Unity 5
    /// container's rules apply.
    /// </summary>
    public interface IUnityContainer
    {
        global::Unity.IUnityContainer Inner { get; }
    }

    public class UnityContainer : IUnityContainer
    {
        public global::Unity.IUnityContainer Inner { get; } = new global::Unity.UnityContainer();
    }

    public abstract class LifetimeManager
    {
        internal readonly global::Unity.Lifetime.ITypeLifetimeManager Inner;

        protected LifetimeManager(global::Unity.Lifetime.ITypeLifetimeManager inner)
        {
            Inner = inner;
        }
    }

    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        public ContainerControlledLifetimeManager() : base(new global::Unity.Lifetime.ContainerControlledLifetimeManager())
        {
        }
    }

    public static class UnityContainerExtensions
    {
        public static T Resolve<T>(this IUnityContainer container)
        {
            return global::Unity.UnityContainerExtensions.Resolve<T>(container.Inner);
        }

        public static object Resolve(this IUnityContainer container, Type type)
        {
            return global::Unity.UnityContainerExtensions.Resolve(container.Inner, type);
        }

        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, T instance)
        {
            global::Unity.UnityContainerExtensions.RegisterInstance(container.Inner, instance);
            return container;
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container) where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(container.Inner);
            return container;
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager) where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(container.Inner, lifetimeManager.Inner);
            return container;
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name) where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(container.Inner, name);
            return container;
        }
    }
}
