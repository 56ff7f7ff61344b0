// Stands in for Prism.Unity.Forms (Prism for Xamarin.Forms with Unity): PrismApplication, page registration and the DependencyService fallback of the container.
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity.Builder;
using Unity.Extension;
using Unity.Injection;
using Unity.Resolution;
using Unity.Strategies;
using Xamarin.Forms;

namespace Prism.Unity
{
    /// <summary>
    /// Creates the container, registers the event aggregator, a navigation service bound to the application
    /// (absolute navigation) and the page dialog service, then calls RegisterTypes and OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        protected PrismApplication()
        {
            var unity = new UnityContainer();
            unity.AddExtension(new DependencyServiceFallback());
            IUnityContainer container = unity;
            Container = container;
            NavigationService = new PageNavigationService(container, null);

            Container.RegisterInstance(typeof(IEventAggregator), null, new EventAggregator(), null);
            Container.RegisterInstance(typeof(INavigationService), null, NavigationService, null);
            Container.RegisterInstance(typeof(IPageDialogService), null, new PageDialogService(), null);

            // A view model's INavigationService is bound to its own view.
            ViewModelLocator.ViewModelFactory = (view, viewModelType) => container.Resolve(viewModelType, null,
                new DependencyOverride(typeof(INavigationService), new PageNavigationService(container, view)));

            ModalPopped += (sender, e) => PageNavigationService.HandleSystemGoBack(e.Modal);

            RegisterTypes();
            OnInitialized();
        }

        public IUnityContainer Container { get; }

        public INavigationService NavigationService { get; }

        protected abstract void RegisterTypes();

        protected abstract void OnInitialized();
    }

    public static class UnityNavigationExtensions
    {
        /// <summary>
        /// Registers the page for navigation under its type name. It is built with its constructor of fewest
        /// parameters (MainNavigationPage's other constructor takes a root page).
        /// </summary>
        public static void RegisterTypeForNavigation<TView>(this IUnityContainer container) where TView : Page
        {
            var constructor = typeof(TView).GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            var parameterTypes = constructor.GetParameters().Select(p => (object)p.ParameterType).ToArray();
            container.RegisterType(typeof(object), typeof(TView), typeof(TView).Name, null, new InjectionConstructor(parameterTypes));
        }
    }

    /// <summary>An interface not registered in the container comes from Xamarin.Forms.DependencyService, if it has one.</summary>
    internal class DependencyServiceFallback : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Context.Strategies.Add(new FallbackStrategy(), UnityBuildStage.PreCreation);
        }

        private class FallbackStrategy : BuilderStrategy
        {
            private static readonly MethodInfo Get = typeof(DependencyService).GetMethod(nameof(DependencyService.Get));

            public override void PreBuildUp(ref BuilderContext context)
            {
                if (!context.Type.IsInterface || context.Container.IsRegistered(context.Type, context.Name)) return;

                var service = Get.MakeGenericMethod(context.Type).Invoke(null, new object[] { DependencyFetchTarget.GlobalInstance });
                if (service == null) return;

                context.Existing = service;
                context.BuildComplete = true;
            }
        }
    }
}
