// The Android renderer of the core's HybridWebView, as far as the core uses it: the view's Source (or Uri) address, or
// its HtmlContent, is loaded into the phone's web engine, again when they change; the view's GoBack / GoForward /
// Refresh requests move that engine; the engine's loads reach RaiseNavigatingEvent / RaiseNavigatedEvent, a failed
// load RaiseOnErrorEvent; and the page's script call invokeCSharpAction(data) reaches InvokeAction(data).
using SyteTra.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SyteTra.Core.Droid.Renderers
{
    public class HybridWebViewRenderer
    {
        /// <summary>The function the renderer gives each page for calling the app.</summary>
        const string JavaScriptFunction = "invokeCSharpAction";

        readonly HybridWebView _element;
        readonly WebViewEngine _control;
        string _loaded;

        /// <summary>Renders every HybridWebView that comes on screen (registered once per process).</summary>
        public static void Attach()
        {
            WebViewEngine.ExportRenderer(typeof(HybridWebView), (view, engine) => new HybridWebViewRenderer((HybridWebView)view, engine));
        }

        HybridWebViewRenderer(HybridWebView element, WebViewEngine control)
        {
            _element = element;
            _control = control;

            _control.AddScriptFunction(JavaScriptFunction, data => _element.InvokeAction(data));
            _control.Navigating += (sender, e) => _element.RaiseNavigatingEvent(_element, e);
            _control.Navigated += (sender, e) =>
            {
                if (e.Result == WebNavigationResult.Success)
                    _element.RaiseNavigatedEvent(_element, e);
                else
                    _element.RaiseOnErrorEvent(_element, e.Result + ": " + e.Url);
            };

            _element.GoBackRequested += (sender, e) => _control.GoBack();
            _element.GoForwardRequested += (sender, e) => _control.GoForward();
            _element.RefreshRequested += (sender, e) => _control.Reload();
            _element.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == HybridWebView.SourceProperty.PropertyName || e.PropertyName == HybridWebView.UriProperty.PropertyName
                    || e.PropertyName == HybridWebView.HtmlContentProperty.PropertyName)
                    Load();
            };
            Load();
        }

        /// <summary>The address (Source, else Uri) or else the HTML, when it is not the one already loaded.</summary>
        void Load()
        {
            var address = string.IsNullOrEmpty(_element.Source) ? _element.Uri : _element.Source;
            var content = string.IsNullOrEmpty(address) ? _element.HtmlContent : address;
            if (string.IsNullOrEmpty(content) || content == _loaded)
                return;
            _loaded = content;
            if (string.IsNullOrEmpty(address))
                _control.LoadHtml(content);
            else
                _control.LoadUrl(address);
        }
    }
}
