// Stands in for Prism's page lookups (Prism for Xamarin.Forms): the current page, the detail navigation and the navigation-aware calls.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Prism
{
    internal static class PageTree
    {
        /// <summary>
        /// The page the user sees: the top modal page, else the main page; a MasterDetailPage shows its Detail and a
        /// NavigationPage its current page.
        /// </summary>
        public static Page CurrentPage()
        {
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (true)
            {
                if (page is MasterDetailPage masterDetail)
                    page = masterDetail.Detail;
                else if (page is NavigationPage navigation)
                    page = navigation.CurrentPage;
                else
                    return page;
            }
        }

        /// <summary>The NavigationPage in the Detail of the main page, or the main page itself.</summary>
        public static NavigationPage DetailNavigation()
        {
            var main = Application.Current.MainPage;
            return (main as MasterDetailPage)?.Detail as NavigationPage ?? main as NavigationPage;
        }

        /// <summary>The element itself or its nearest parent of type T.</summary>
        public static T Ancestor<T>(Element element) where T : Element
        {
            while (element != null && !(element is T))
                element = element.Parent;
            return element as T;
        }

        /// <summary>Calls the page and its view model (BindingContext) where they implement T.</summary>
        public static void Call<T>(Page page, Action<T> call) where T : class
        {
            if (page == null) return;
            if (page is T pageAware)
                call(pageAware);
            if (page.BindingContext is T contextAware && !ReferenceEquals(contextAware, page))
                call(contextAware);
        }
    }
}
