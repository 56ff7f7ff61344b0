// Stand-in for Android's web engine behind a Xamarin.Forms WebView: keeps the history of the addresses (or HTML pages)
// the view loads, goes back, forward and reloads on request, and reports each load through Navigating/Navigated as the
// renderer does (a load of an address fails while the phone is offline). A WebView subclass with a renderer of its own
// (ExportRenderer) drives the engine through that renderer; any other WebView gets the default one below.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class WebViewEngine
    {
        static readonly ConditionalWeakTable<WebView, WebViewEngine> Engines = new ConditionalWeakTable<WebView, WebViewEngine>();
        static readonly Dictionary<Type, Action<WebView, WebViewEngine>> Renderers = new Dictionary<Type, Action<WebView, WebViewEngine>>();
        readonly List<(string Url, string Html)> _history = new List<(string, string)>();
        readonly Dictionary<string, Action<string>> _scriptFunctions = new Dictionary<string, Action<string>>();
        int _current = -1;

        /// <summary>A load starts (the address, how); setting Cancel stops it.</summary>
        public event EventHandler<WebNavigatingEventArgs> Navigating;

        /// <summary>A load ended: Success, or Failure when the page could not be reached.</summary>
        public event EventHandler<WebNavigatedEventArgs> Navigated;

        WebViewEngine(WebView view)
        {
            if (Renderers.TryGetValue(view.GetType(), out var render))
                render(view, this);
            else
                DefaultRenderer(view);
        }

        public bool CanGoBack => _current > 0;

        public bool CanGoForward => _current < _history.Count - 1;

        /// <summary>The renderer of a WebView type (the platform's ExportRenderer): it gets each such view's engine.</summary>
        public static void ExportRenderer(Type viewType, Action<WebView, WebViewEngine> render) => Renderers[viewType] = render;

        /// <summary>Gives a web view that comes on screen its engine (once).</summary>
        public static void Attach(WebView view) => Engines.GetValue(view, v => new WebViewEngine(v));

        /// <summary>The user taps a link to the address (relative to the page shown) in the web view.</summary>
        public static void Link(WebView view, string url)
        {
            if (Engines.TryGetValue(view, out var engine))
                engine.LoadUrl(engine._current < 0 || engine._history[engine._current].Url == null ? url : new Uri(new Uri(engine._history[engine._current].Url), url).ToString());
        }

        /// <summary>The page's script calls the function with the data; false when the page has no such function.</summary>
        public static bool CallScript(WebView view, string function, string data)
        {
            if (!Engines.TryGetValue(view, out var engine) || !engine._scriptFunctions.TryGetValue(function, out var call))
                return false;
            call(data);
            return true;
        }

        /// <summary>What the engine shows: the address, or the text of the HTML page; null before any load.</summary>
        public static string Shown(WebView view)
        {
            if (!Engines.TryGetValue(view, out var engine) || engine._current < 0)
                return null;
            var page = engine._history[engine._current];
            if (page.Html == null)
                return page.Url;
            var text = Regex.Replace(page.Html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return "page: " + Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " ")), @"\s+", " ").Trim();
        }

        /// <summary>A script function the pages can call (what a renderer injects into each page).</summary>
        public void AddScriptFunction(string function, Action<string> call) => _scriptFunctions[function] = call;

        /// <summary>A new address: the pages ahead of the current one are dropped.</summary>
        public void LoadUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
                Open(url, null);
        }

        /// <summary>An HTML page, shown as a new page in the history.</summary>
        public void LoadHtml(string html) => Open(null, html ?? "");

        public void GoBack() => Load(_current - 1, WebNavigationEvent.Back);

        public void GoForward() => Load(_current + 1, WebNavigationEvent.Forward);

        public void Reload() => Load(_current, WebNavigationEvent.Refresh);

        /// <summary>The renderer of a plain WebView: its Source and its GoBack/GoForward/Reload requests drive the engine.</summary>
        void DefaultRenderer(WebView view)
        {
            var showing = false;
            var controller = (IWebViewController)view;
            controller.GoBackRequested += (sender, e) => GoBack();
            controller.GoForwardRequested += (sender, e) => GoForward();
            controller.ReloadRequested += (sender, e) => Reload();
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && !showing)
                    LoadUrl((view.Source as UrlWebViewSource)?.Url);
            };
            Navigating += (sender, e) => controller.SendNavigating(e);
            // The page shown: the view's Source follows it (when the app did not set it) and back/forward are updated.
            Navigated += (sender, e) =>
            {
                if ((view.Source as UrlWebViewSource)?.Url != e.Url && e.Url != null)
                {
                    showing = true;
                    ((IElementController)view).SetValueFromRenderer(WebView.SourceProperty, e.Source);
                    showing = false;
                }
                controller.CanGoBack = CanGoBack;
                controller.CanGoForward = CanGoForward;
                controller.SendNavigated(e);
            };
            LoadUrl((view.Source as UrlWebViewSource)?.Url);
        }

        void Open(string url, string html)
        {
            if (!Starting(url, WebNavigationEvent.NewPage))
                return;
            _history.RemoveRange(_current + 1, _history.Count - _current - 1);
            _history.Add((url, html));
            Show(_history.Count - 1, WebNavigationEvent.NewPage);
        }

        void Load(int index, WebNavigationEvent how)
        {
            if (index >= 0 && index < _history.Count && Starting(_history[index].Url, how))
                Show(index, how);
        }

        bool Starting(string url, WebNavigationEvent how)
        {
            var args = new WebNavigatingEventArgs(how, new UrlWebViewSource { Url = url }, url);
            Navigating?.Invoke(this, args);
            return !args.Cancel;
        }

        void Show(int index, WebNavigationEvent how)
        {
            _current = index;
            var page = _history[index];
            WebViewSource source = page.Html == null ? new UrlWebViewSource { Url = page.Url } : (WebViewSource)new HtmlWebViewSource { Html = page.Html };
            var reached = page.Html != null || PhoneState.Phone.IsConnected;
            Navigated?.Invoke(this, new WebNavigatedEventArgs(how, source, page.Url, reached ? WebNavigationResult.Success : WebNavigationResult.Failure));
        }
    }
}
