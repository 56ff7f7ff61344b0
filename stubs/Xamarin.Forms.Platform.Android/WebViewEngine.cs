// Stand-in for Android's web engine behind a Xamarin.Forms WebView: keeps the history of the addresses the view loads,
// goes back, forward and reloads on request, and reports each load through Navigating/Navigated as the renderer does.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class WebViewEngine
    {
        static readonly ConditionalWeakTable<WebView, WebViewEngine> Engines = new ConditionalWeakTable<WebView, WebViewEngine>();
        readonly WebView _view;
        readonly List<string> _history = new List<string>();
        int _current = -1;
        bool _showing;

        WebViewEngine(WebView view)
        {
            _view = view;
            var controller = (IWebViewController)view;
            controller.GoBackRequested += (sender, e) => Load(_current - 1, WebNavigationEvent.Back);
            controller.GoForwardRequested += (sender, e) => Load(_current + 1, WebNavigationEvent.Forward);
            controller.ReloadRequested += (sender, e) => Load(_current, WebNavigationEvent.Refresh);
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && !_showing)
                    Open((view.Source as UrlWebViewSource)?.Url);
            };
            Open((view.Source as UrlWebViewSource)?.Url);
        }

        /// <summary>Gives a web view that comes on screen its engine (once).</summary>
        public static void Attach(WebView view) => Engines.GetValue(view, v => new WebViewEngine(v));

        /// <summary>The user taps a link to the address (relative to the page shown) in the web view.</summary>
        public static void Link(WebView view, string url)
        {
            if (Engines.TryGetValue(view, out var engine))
                engine.Open(engine._current < 0 ? url : new Uri(new Uri(engine._history[engine._current]), url).ToString());
        }

        /// <summary>A new address: the pages ahead of the current one are dropped.</summary>
        void Open(string url)
        {
            if (string.IsNullOrEmpty(url) || !Navigating(url, WebNavigationEvent.NewPage))
                return;
            _history.RemoveRange(_current + 1, _history.Count - _current - 1);
            _history.Add(url);
            Show(_history.Count - 1, WebNavigationEvent.NewPage);
        }

        void Load(int index, WebNavigationEvent how)
        {
            if (index >= 0 && index < _history.Count && Navigating(_history[index], how))
                Show(index, how);
        }

        bool Navigating(string url, WebNavigationEvent how)
        {
            var args = new WebNavigatingEventArgs(how, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)_view).SendNavigating(args);
            return !args.Cancel;
        }

        /// <summary>The page at the index is shown: the view's Source follows it (when the app did not set it) and back/forward are updated.</summary>
        void Show(int index, WebNavigationEvent how)
        {
            _current = index;
            var source = _view.Source as UrlWebViewSource;
            if (source?.Url != _history[index])
            {
                source = new UrlWebViewSource { Url = _history[index] };
                _showing = true;
                ((IElementController)_view).SetValueFromRenderer(WebView.SourceProperty, source);
                _showing = false;
            }
            var controller = (IWebViewController)_view;
            controller.CanGoBack = _current > 0;
            controller.CanGoForward = _current < _history.Count - 1;
            controller.SendNavigated(new WebNavigatedEventArgs(how, source, source.Url, WebNavigationResult.Success));
        }
    }
}
