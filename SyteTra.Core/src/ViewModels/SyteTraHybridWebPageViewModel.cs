/*
 * Drives a page that shows a web address, a local file or, on Android, a local PDF. Navigation
 * parameters pick a page configuration, either from the config service by "key" or built from a
 * ListPageItem. The link is then resolved and assigned to Url, which is the last step of a
 * successful navigation. Browser toolbar commands do not touch a web view directly; they publish
 * string messages on WebBarButtonEvent for a subscriber to act on. Load events toggle IsBusy, and
 * an offline check at construction shows a full-page message whose button either republishes the
 * current tab or navigates back.
 */
using System;
using System.Threading.Tasks;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Plugin.Connectivity;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Events;
using System.Collections.Generic;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraHybridWebPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILogService _logService;
        private IFileService _fileService;
        /// <summary>
        /// Tag passed to the log service; replaced by the upper-cased "key" parameter when one is
        /// supplied, so "news" becomes "NEWS".
        /// </summary>
        private string LOG_SOURCE = "WEB_PAGE";


        /// <summary>
        /// Assigned only in OnNavigatingTo, which reads PageLink, ShowPageBack and PageTitle from
        /// it.
        /// </summary>
        private PageConfig _config;
        public PageConfig Config
        {
            get { return _config; }
            private set
            {
                // Each setter returns early on an equal value, so bindings are notified only on
                // real changes. Reference types such as lists and commands compare by Equals, so
                // the same instance is never re-announced.
                if (Equals(_config, value))
                {
                    return;
                }
                _config = value;
                OnPropertyChanged();
            }
        }

        private List<TabBarItem> tabBarData;
        public List<TabBarItem> TabBarData
        {
            get { return tabBarData; }
            set
            {
                if (Equals(tabBarData, value))
                {
                    return;
                }
                tabBarData = value;
                OnPropertyChanged();
            }
        }

        private bool _enableBack;
        public bool EnableBack
        {
            get { return _enableBack; }
            set
            {
                if (_enableBack == value)
                {
                    return;
                }
                _enableBack = value;
                OnPropertyChanged();
            }
        }

        private bool _enableFwd;
        public bool EnableFwd
        {
            get { return _enableFwd; }
            set
            {
                if (_enableFwd == value)
                {
                    return;
                }
                _enableFwd = value;
                OnPropertyChanged();
            }
        }

        private bool _pageBackVisible;
        public bool PageBackVisible
        {
            get { return _pageBackVisible; }
            set
            {
                if (_pageBackVisible == value)
                {
                    return;
                }
                _pageBackVisible = value;
                OnPropertyChanged();
            }
        }

        private string _backTitle;
        public string BackTitle
        {
            get { return _backTitle; }
            set
            {
                // String properties compare with the invariant culture, so assigning the same text
                // again raises no notification.
                if (string.Equals(_backTitle, value, StringComparison.InvariantCulture))
                {
                    return;
                }
                _backTitle = value;
                OnPropertyChanged();
            }
        }

        private string _backgroundImage;
        public string BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                if (string.Equals(_backgroundImage, value, StringComparison.InvariantCulture))
                {
                    return;
                }
                _backgroundImage = value;
                OnPropertyChanged();
            }
        }

        private string _url;
        public string Url
        {
            get { return _url; }
            set
            {
                if (string.Equals(_url, value, StringComparison.InvariantCulture))
                {
                    return;
                }
                _url = value;
                OnPropertyChanged();
            }
        }

        private string _htmlContent;
        public string HtmlContent
        {
            get { return _htmlContent; }
            set
            {
                if (string.Equals(_htmlContent, value, StringComparison.InvariantCulture))
                {
                    return;
                }
                _htmlContent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only for a non-http link ending in ".pdf" on Android; reset to false on every
        /// navigation that finds a link.
        /// </summary>
        private bool _showPDF;
        public bool ShowPDFViewer
        {
            get { return _showPDF; }
            set
            {
                if (_showPDF == value)
                {
                    return;
                }
                _showPDF = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to OnWebAction in the constructor so a bound view can hand a string back to the view
        /// model.
        /// </summary>
        private Action<string> _webAction;
        public Action<string> WebAction
        {
            get { return _webAction; }
            set
            {
                if (Equals(_webAction, value))
                {
                    return;
                }
                _webAction = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pops the app's navigation stack, unlike BrowserBackCommand, which asks for browser
        /// history navigation.
        /// </summary>
        private DelegateCommand _browserPageBack;
        public DelegateCommand BrowserPageBackCommand
        {
            get { return _browserPageBack; }
            set
            {
                if (Equals(_browserPageBack, value))
                {
                    return;
                }
                _browserPageBack = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserBack;
        public DelegateCommand BrowserBackCommand
        {
            get { return _browserBack; }
            set
            {
                if (Equals(_browserBack, value))
                {
                    return;
                }
                _browserBack = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserFwd;
        public DelegateCommand BrowserFwdCommand
        {
            get { return _browserFwd; }
            set
            {
                if (Equals(_browserFwd, value))
                {
                    return;
                }
                _browserFwd = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserRefresh;
        public DelegateCommand BrowserRefreshCommand
        {
            get { return _browserRefresh; }
            set
            {
                if (Equals(_browserRefresh, value))
                {
                    return;
                }
                _browserRefresh = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The navigating, navigated and error commands are invoked by the view's load events and
        /// only update IsBusy.
        /// </summary>
        private DelegateCommand _browserNavigating;
        public DelegateCommand BrowserIsNavigatingCommand
        {
            get { return _browserNavigating; }
            set
            {
                if (Equals(_browserNavigating, value))
                {
                    return;
                }
                _browserNavigating = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserNavigated;
        public DelegateCommand BrowserIsNavigatedCommand
        {
            get { return _browserNavigated; }
            set
            {
                if (Equals(_browserNavigated, value))
                {
                    return;
                }
                _browserNavigated = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserError;
        public DelegateCommand BrowserOnErrorCommand
        {
            get { return _browserError; }
            set
            {
                if (Equals(_browserError, value))
                {
                    return;
                }
                _browserError = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Creates the commands before any check, so they exist even when the offline message is
        /// shown. TabBarData is loaded here and again in OnNavigatingTo.
        /// </summary>
        public SyteTraHybridWebPageViewModel(IConfigService configService, ILogService logService, IFileService fileService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            this._navigationService = navigationService;
            this._dialogService = dialogService;
            this._logService = logService;
            this._fileService = fileService;

            BrowserPageBackCommand = new DelegateCommand(OnBrowserPageBack);
            BrowserBackCommand = new DelegateCommand(OnBrowserBack);
            BrowserFwdCommand = new DelegateCommand(OnBrowserFwd);
            BrowserRefreshCommand = new DelegateCommand(OnBrowserRefresh);

            BrowserIsNavigatedCommand = new DelegateCommand(OnBrowserNavigated);
            BrowserIsNavigatingCommand = new DelegateCommand(OnBrowserNavigating);
            BrowserOnErrorCommand = new DelegateCommand(OnBrowserError);

            WebAction = OnWebAction;

            // Always reset
            TabBarData = _configService.Config.TabBarData;

            // Connectivity is checked once, at construction; a later loss of connection does not
            // show the message.
            if (!CrossConnectivity.Current.IsConnected)
            {
                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                FullPageMessageButtonCommand = new DelegateCommand(async () =>
                {
                    // The message is hidden before either exit path runs.
                    ShowingFullPageMessage = false;

                    // BackTitle is set only when OnNavigatingTo received a non-blank "from"
                    // parameter, and that happens after construction, so by the time of the tap an
                    // empty value means the page was not reached from another page and there is
                    // nothing to go back to.
                    if (string.IsNullOrEmpty(BackTitle))
                    {
                        // Publishes the TabBarData entry at CoreApp.CurrentTab, marshalled to the
                        // main thread. With CurrentTab 2 it publishes TabBarData[2].
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _eventAggregator.GetEvent<TabBarButtonEvent>().Publish(TabBarData[CoreApp.CurrentTab]);
                        });

                        return;
                    }

                    await _navigationService.GoBackAsync();
                });
                ShowingFullPageMessage = true;
            }
        }

        /// <summary>
        /// Shows an alert built from the received text; data "x" produces "Hello x". The alert is
        /// not awaited.
        /// </summary>
        private void OnWebAction(string data)
        {
            _dialogService.DisplayAlertAsync("Alert", "Hello " + data, "OK");
        }

        private async void OnBrowserPageBack()
        {
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Back, forward and refresh send the fixed strings "BACK", "FWD" and "REFRESH".
        /// </summary>
        private async void OnBrowserBack()
        {
            await SendBrowserMessage("BACK");
        }

        private async void OnBrowserFwd()
        {
            await SendBrowserMessage("FWD");
        }

        private async void OnBrowserRefresh()
        {
            await SendBrowserMessage("REFRESH");
        }

        /// <summary>
        /// Publishes from a thread-pool thread through Task.Run. Prism's default subscription runs
        /// handlers on the publishing thread, so a handler that touches UI must marshal itself or
        /// subscribe for the UI thread.
        /// </summary>
        private async Task SendBrowserMessage(string message)
        {
            await Task.Run(() =>
            {
                _eventAggregator.GetEvent<WebBarButtonEvent>().Publish(message);
            });
        }

        private void OnBrowserNavigated()
        {
            // IsBusy is true from the start of a load until it either completes or fails.
            IsBusy = false;
        }

        private void OnBrowserNavigating()
        {
            IsBusy = true;
        }

        private void OnBrowserError()
        {
            IsBusy = false;
        }

        /// <summary>
        /// async void, so the base class and the navigation service do not wait for it. The config
        /// and link are resolved before any await except the error alert.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            TabBarData = _configService.Config.TabBarData;

            // "key" wins over "item" when both are present; it selects a stored page config and is
            // logged with its title.
            if (parameters.ContainsKey("key"))
            {
                var key = (string)parameters["key"];
                LOG_SOURCE = key.ToUpper();
                Config = _configService.Config.GetPageConfig(key);

                _logService.Track(LOG_SOURCE, "GOWebPage: " + Config.PageTitle, null);
            }
            else if (parameters.ContainsKey("item"))
            {
                // An item builds a fresh config from its name, link and page-back flag.
                var item = (ListPageItem)parameters["item"];
                Config = new PageConfig()
                {
                    PageTitle = item.Name,
                    PageLink = item.Link,
                    ShowPageBack = item.ShowPageBack
                };
            }

            if (parameters.ContainsKey("from"))
            {
                var from = (string)parameters["from"];

                // A blank or whitespace "from" is ignored; otherwise it becomes the back title,
                // and the page-back control is shown only if the config allows it.
                if (!string.IsNullOrWhiteSpace(from))
                {
                    BackTitle = from;
                    PageBackVisible = Config.ShowPageBack;
                }
            }

            string link;

            // A config link takes priority over a "link" parameter, and "title" is applied only on
            // the parameter path. Both routes go through GetUrl.
            if (Config.PageLink != null)
            {
                link = _configService.Config.GetUrl(Config.PageLink);
            }
            else if (parameters.ContainsKey("link"))
            {
                link = _configService.Config.GetUrl((string)parameters["link"]);

                if (parameters.ContainsKey("title"))
                {
                    Config.PageTitle = (string)parameters["title"];
                }
            }
            else
            {
                // Without any link the alert is shown and the method returns, leaving Url and
                // ShowPDFViewer as they were.
                await _dialogService.DisplayAlertAsync("Configuration Error", "Unable to find link", "OK");
                return;
            }

            // Cleared before the test so a previous PDF navigation does not leave the viewer on.
            ShowPDFViewer = false;

            // Check if it is a PDF (at least a very basic test)
            if (!link.ToLower().StartsWith("http"))
            {
                if (link.ToLower().EndsWith(".pdf") && Device.RuntimePlatform == Device.Android)
                {
                    ShowPDFViewer = true;
                }

                // On iOS a relative link is joined to the file service root, so "/root" and
                // "docs/a.pdf" give "/root/docs/a.pdf". Path.Combine returns the link unchanged if
                // it is already rooted. Other platforms keep the link as given.
                link = Device.RuntimePlatform == Device.iOS ? System.IO.Path.Combine(_fileService.RootPath, link) : link;
            }

            // Set last so the view receives the final resolved address; navigating to the same
            // link again raises no change.
            Url = link;
        }
    }
}
