using System;
using Xamarin.Forms;
using Prism.Events;
using Microsoft.Practices.Unity;

namespace SyteTra.Core.Controls
{
    /// <summary>
    /// Web view that reports its navigation through events (IsNavigating, IsNavigated, OnError,
    /// IsNavigatingToGo) for EventToCommandBehavior, and follows the web bar's back, forward and
    /// refresh buttons (WebBarButtonEvent messages, as HybridWebView does). With
    /// RedirectToExternalBrowser set, links to another address open in the device's browser
    /// instead of in the view.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty RedirectToExternalBrowserProperty =
            BindableProperty.Create(nameof(RedirectToExternalBrowser), typeof(bool), typeof(CustomWebView), false);

        public bool RedirectToExternalBrowser
        {
            get { return (bool)GetValue(RedirectToExternalBrowserProperty); }
            set { SetValue(RedirectToExternalBrowserProperty, value); }
        }

        /// <summary>
        /// A page load starts (not raised for a link sent to the external browser).
        /// </summary>
        public event EventHandler<WebNavigatingEventArgs> IsNavigating;

        /// <summary>
        /// A page load finished successfully.
        /// </summary>
        public event EventHandler<WebNavigatedEventArgs> IsNavigated;

        /// <summary>
        /// A page load failed or timed out; the text names the result and the address.
        /// </summary>
        public event EventHandler<string> OnError;

        /// <summary>
        /// The address the view is about to go to, as text.
        /// </summary>
        public event EventHandler<string> IsNavigatingToGo;

        /// <summary>
        /// Resolved when the view is built, so CoreApp.Container must be ready by then.
        /// </summary>
        private IEventAggregator _evt = CoreApp.Container.Resolve<IEventAggregator>();

        public CustomWebView()
        {
            Navigating += OnWebViewNavigating;
            Navigated += OnWebViewNavigated;

            _evt.GetEvent<WebBarButtonEvent>().Subscribe(OnWebBarButton);
        }

        private void OnWebBarButton(string type)
        {
            // The message may arrive on a pool thread; the view is driven on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (type?.ToUpper())
                {
                    case "FWD":
                        if (CanGoForward)
                            GoForward();
                        break;
                    case "BACK":
                        if (CanGoBack)
                            GoBack();
                        break;
                    case "REFRESH":
                        Reload();
                        break;
                }
            });
        }

        private void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The page's own address (the bound Source) always loads here; any other address goes
            // to the external browser when redirecting is on.
            var pageUrl = (Source as UrlWebViewSource)?.Url;
            if (RedirectToExternalBrowser && !string.IsNullOrEmpty(pageUrl) && !string.Equals(e.Url, pageUrl, StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                Device.OpenUri(new Uri(e.Url));
                return;
            }

            IsNavigating?.Invoke(this, e);
            IsNavigatingToGo?.Invoke(this, e.Url);
        }

        private void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (e.Result == WebNavigationResult.Success)
            {
                IsNavigated?.Invoke(this, e);
            }
            else
            {
                OnError?.Invoke(this, string.Format("{0}: {1}", e.Result, e.Url));
            }
        }
    }
}
