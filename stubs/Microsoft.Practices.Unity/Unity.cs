// Stands in for the old Microsoft.Practices.Unity namespace (Unity 4): the same names over the Unity 5.11 package, which does the container work.
namespace Microsoft.Practices.Unity
{
    /// <summary>The Unity 5 container interface under its old namespace.</summary>
    public interface IUnityContainer : global::Unity.IUnityContainer
    {
    }

    public class UnityContainer : global::Unity.UnityContainer, IUnityContainer
    {
    }

    /// <summary>One instance for the life of the container.</summary>
    public class ContainerControlledLifetimeManager : global::Unity.Lifetime.ContainerControlledLifetimeManager
    {
    }

    /// <summary>The old calls, handed to Unity 5's extension methods (namespace Unity, which callers do not import).</summary>
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, global::Unity.Lifetime.ITypeLifetimeManager lifetimeManager) where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(container, lifetimeManager);
            return container;
        }

        public static T Resolve<T>(this IUnityContainer container)
        {
            return global::Unity.UnityContainerExtensions.Resolve<T>(container);
        }
    }
}
