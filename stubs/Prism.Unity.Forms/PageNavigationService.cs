// Stands in for Prism's page navigation service (Prism for Xamarin.Forms): navigation by URI over Xamarin.Forms pages made by the container.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>Bound to the view whose view model received it, or to the application (owner null).</summary>
    internal class PageNavigationService : INavigationService
    {
        private readonly IUnityContainer _container;
        private readonly Element _owner;

        public PageNavigationService(IUnityContainer container, Element owner)
        {
            _container = container;
            _owner = owner;
        }

        public async Task NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters = parameters ?? new NavigationParameters();

            // One page per segment; a segment with a query gets its own parameters: the query values, then the given ones.
            var pages = new List<Page>();
            var pageParameters = new List<NavigationParameters>();
            foreach (var segment in name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = segment.Split(new[] { '?' }, 2);
                var segmentParameters = parameters;
                if (parts.Length == 2)
                {
                    segmentParameters = new NavigationParameters();
                    foreach (var pair in parts[1].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var keyValue = pair.Split(new[] { '=' }, 2);
                        segmentParameters.Add(Uri.UnescapeDataString(keyValue[0]), keyValue.Length == 2 ? Uri.UnescapeDataString(keyValue[1]) : "");
                    }
                    foreach (var entry in parameters)
                        segmentParameters.Add(entry.Key, entry.Value);
                }

                pages.Add(_container.Resolve(typeof(object), parts[0]) as Page
                    ?? throw new InvalidOperationException("No page is registered for navigation as " + parts[0]));
                if (pages[pages.Count - 1] is NavigationPage navigationPage)
                    navigationPage.Popped += (sender, e) => HandleSystemGoBack(e.Page);
                pageParameters.Add(segmentParameters);
            }
            if (pages.Count == 0) return;

            var from = PageTree.CurrentPage();
            for (var i = 0; i < pages.Count; i++)
                PageTree.Call<INavigatingAware>(pages[i], aware => aware.OnNavigatingTo(pageParameters[i]));

            var application = Application.Current;
            var masterDetail = PageTree.Ancestor<MasterDetailPage>(_owner);
            var absolute = name.StartsWith("/") || application.MainPage == null;
            // A modal push happens only when useModalNavigation is true. Prism, given null,
            // chooses modal navigation itself when the current page is not inside a
            // NavigationPage. Here null always means a push onto a NavigationPage, or a swap of
            // the Detail.
            var modal = !absolute && useModalNavigation == true;
            var replaceDetail = !absolute && !modal && pages[0] is NavigationPage && masterDetail != null;

            NavigationPage navigation = null;
            if (!absolute && !modal && !replaceDetail)
            {
                navigation = PageTree.Ancestor<NavigationPage>(_owner) ?? PageTree.DetailNavigation();
                await navigation.PushAsync(pages[0], animated);
            }

            // A page after a MasterDetailPage becomes its Detail; any other goes onto the last NavigationPage.
            for (var i = 1; i < pages.Count; i++)
            {
                if (pages[i - 1] is NavigationPage previousNavigation)
                    navigation = previousNavigation;

                if (pages[i - 1] is MasterDetailPage previousMasterDetail)
                    previousMasterDetail.Detail = pages[i];
                else
                    await navigation.PushAsync(pages[i], false);
            }

            if (absolute)
            {
                _popping = true;
                try
                {
                    while (application.MainPage?.Navigation.ModalStack.Count > 0)
                        await application.MainPage.Navigation.PopModalAsync(false);
                }
                finally { _popping = false; }
                application.MainPage = pages[0];
            }
            else if (modal)
            {
                await application.MainPage.Navigation.PushModalAsync(pages[0], animated);
            }
            else
            {
                if (replaceDetail)
                    masterDetail.Detail = pages[0];
                if (masterDetail != null)
                    masterDetail.IsPresented = masterDetail is IMasterDetailPageOptions options && options.IsPresentedAfterNavigation;
            }

            PageTree.Call<INavigatedAware>(from, aware => aware.OnNavigatedFrom(pageParameters[0]));
            for (var i = 0; i < pages.Count; i++)
                PageTree.Call<INavigatedAware>(pages[i], aware => aware.OnNavigatedTo(pageParameters[i]));
        }

        public async Task<bool> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters = parameters ?? new NavigationParameters();

            var main = Application.Current.MainPage;
            Page left;
            _popping = true;
            try
            {
                if (main.Navigation.ModalStack.Count > 0 && useModalNavigation != false)
                {
                    left = await main.Navigation.PopModalAsync(animated);
                }
                else
                {
                    var navigation = PageTree.Ancestor<NavigationPage>(_owner) ?? PageTree.DetailNavigation();
                    if (navigation == null || navigation.CurrentPage == navigation.RootPage) return false;
                    left = await navigation.PopAsync(animated);
                }
            }
            finally { _popping = false; }

            WentBack(left, parameters);
            return true;
        }

        /// <summary>True while a navigation service pops pages; any other pop came from the device (the system back).</summary>
        private static bool _popping;

        /// <summary>A page popped by the device: the page that left and the page now shown are told, as on a GoBackAsync.</summary>
        internal static void HandleSystemGoBack(Page left)
        {
            if (!_popping)
                WentBack(left, new NavigationParameters());
        }

        /// <summary>The page that left and the page now shown are told of the go-back.</summary>
        static void WentBack(Page left, NavigationParameters parameters)
        {
            PageTree.Call<INavigatedAware>(left, aware => aware.OnNavigatedFrom(parameters));
            PageTree.Call<INavigatedAware>(PageTree.CurrentPage(), aware => aware.OnNavigatedTo(parameters));
        }
    }
}
