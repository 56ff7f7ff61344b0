/*
 * Shows a web address, local file or PDF for a page, and handles an optional biometric login
 * before purchase pages. On arrival, the navigation parameters choose a page config and resolve
 * the address into Url, which raises change notification. For the two purchase links, the user may
 * be offered biometric login; a match replaces the address with a token-based login link. Browser
 * toolbar buttons are forwarded as string messages over the event aggregator, browser lifecycle
 * commands switch IsBusy, and a keyboard event hides or restores the tab bar. A connectivity check
 * in the constructor can show a full-page message whose button leaves the page.
 */
using System;
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Logging.Interfaces;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SyteTra.Core.Interfaces;
using SyteTra.Core.Utilities;
using SyteTra.Core.Services;
using Plugin.Connectivity;
using SyteTra.Core.Models;
using SyteTra.Core.Events;
using SkiaSharp;
using Xamarin.Forms;
using Plugin.Settings;
using Prism.Events;
using System.IO;

namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// Relies on the base class for _configService, _eventAggregator, TestMode, IsBusy and the
    /// full-page message properties used below.
    /// </summary>
    public class SyteTraWebPageViewModel : ViewModelBase
    {
        INavigationService _navigationService;
        IPageDialogService _dialogService;
        ILogService _logService;
        IFileService _fileService;
        ILicenseService _licenseService;
        /// <summary>
        /// Created per instance and used only by LoginViaBiometricsAsync to post the login token
        /// request.
        /// </summary>
        WebUtilities webUtil;

        /// <summary>
        /// Tag for _logService.Track; OnNavigatingTo replaces it with the upper-cased page key when
        /// a "key" parameter arrives.
        /// </summary>
        private string LOG_SOURCE = "WEB_PAGE";
        /// <summary>
        /// Stores the services, builds every command before the view binds, subscribes to keyboard
        /// visibility and sets the initial tab bar and test-mode state.
        /// </summary>
        public SyteTraWebPageViewModel(
            ILicenseService licenseservice,
            IConfigService configService,
            ILogService logService,
            IFileService fileService,
            INavigationService navigationService,
            IPageDialogService dialogService,
            IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _logService = logService;
            _fileService = fileService;
            _licenseService = licenseservice;
            webUtil = new WebUtilities();

            BrowserPageBackCommand = new DelegateCommand(OnBrowserPageBack);
            BrowserBackCommand = new DelegateCommand(OnBrowserBack);
            BrowserFwdCommand = new DelegateCommand(OnBrowserFwd);
            BrowserRefreshCommand = new DelegateCommand(OnBrowserRefresh);
            BrowserIsNavigatedCommand = new DelegateCommand(OnBrowserNavigated);
            BrowserIsNavigatingCommand = new DelegateCommand(OnBrowserNavigating);
            BrowserOnErrorCommand = new DelegateCommand(OnBrowserError);
            BrowserIsNavigatingToGoCommand = new DelegateCommand<string>(OnNavigatingToGo);

            // Each KeyboardIsVisible publication reaches OnKeyboardIsVisible, which may hide or
            // restore the tab bar.
            eventAggregator.GetEvent<KeyboardIsVisible>().Subscribe(OnKeyboardIsVisible);

            // Exposed as a property so a bound view can call back into the view model with a
            // string.
            WebAction = new Action<string>(OnWebAction);
        
            // Loaded here and again in OnNavigatingTo, so a change to the config's tab list is
            // picked up on each arrival.
            TabBarData = _configService.Config.TabBarData;
            
            // Reserves 24 units of height in test mode and none otherwise, so bindings get a
            // numeric height rather than a flag.
            if (this.TestMode)
            {
                TestModeHeight = 24;
            }
            else
            {
                TestModeHeight = 0;
            }

            // Connectivity is checked only once, at construction; a connection lost later does not
            // bring this message back.
            if (!CrossConnectivity.Current.IsConnected)
            {
                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                // The async lambda is wrapped because DelegateCommand takes an Action;
                // OnNoConnectionOKCommand runs when the button is pressed.
                FullPageMessageButtonCommand = new DelegateCommand(async () => await OnNoConnectionOKCommand());
                ShowingFullPageMessage = true;
            }
        }

        /// <summary>
        /// Hides the message first, then leaves the page in one of two ways, depending on whether a
        /// back title was received through the "from" parameter.
        /// </summary>
        private async Task OnNoConnectionOKCommand()
        {
            ShowingFullPageMessage = false;

            // With no back title, the navigation stack is not popped. Instead, the button event
            // for the current tab is republished so that tab's handler shows its page.
            if (string.IsNullOrEmpty(BackTitle))
            {
                // The publish is queued to the main thread, and the Count check stops an empty tab
                // list from being indexed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    //Go back to home
                    if (TabBarData.Count() > 0)
                    {
                        // CoreApp.CurrentTab must be a valid index into TabBarData; a list of 3
                        // items accepts 0 to 2.
                        _eventAggregator.GetEvent<TabBarButtonEvent>().Publish(TabBarData[CoreApp.CurrentTab]);
                    }
                });
            }
            else
            {
                await _navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Does nothing when the page config hides the tab bar, so the keyboard can never bring
        /// back a bar the page does not use.
        /// </summary>
        private void OnKeyboardIsVisible(bool isKeyboardVisible)
        {
            if (!Config.ShowTabBar)
            {
                return;
            }

            // Only changes state on a mismatch. A keyboard shown while the bar is visible hides
            // it, and a keyboard hidden while the bar is hidden shows it again.
            if (isKeyboardVisible && ShowTabBar)
            {
                ShowTabBar = false;
            }
            else if ((!isKeyboardVisible) && (!ShowTabBar))
            {
                ShowTabBar = true;
            }
        }

        /// <summary>
        /// Called through WebAction; it shows an alert with "Hello " prepended to the data and does
        /// not await the dialog.
        /// </summary>
        private void OnWebAction(string data)
        {
			_dialogService.DisplayAlertAsync("Alert", "Hello " + data, "OK");
        }

        //+ Properties

        private PageConfig _config;
        /// <summary>
        /// Like the other properties below, the setter returns early when the new value is equal.
        /// Change notification is therefore raised only on a real change.
        /// </summary>
        public PageConfig Config
        {
            get { return _config; }
            private set
            {
                // object.Equals is used here, so a PageConfig instance counts as unchanged by
                // whatever equality that type defines.
                if (object.Equals(_config, value)) { return; }
                _config = value;
                OnPropertyChanged();
            }
        }

        private List<TabBarItem> _tabBarData;
        public List<TabBarItem> TabBarData
        {
            get { return _tabBarData; }
            set
            {
                if (object.Equals(_tabBarData, value)) { return; }
                _tabBarData = value;
                OnPropertyChanged();
            }
        }

        private bool _enableBack;
        public bool EnableBack
        {
            get { return _enableBack; }
            set
            {
                if (_enableBack == value) { return; }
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
                if (_enableFwd == value) { return; }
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
                if (_pageBackVisible == value) { return; }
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
                // string.Equals is ordinal and handles null on either side, so setting null over
                // null raises no notification.
                if (string.Equals(_backTitle, value)) { return; }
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
                if (string.Equals(_backgroundImage, value)) { return; }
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
                // Url is the property OnNavigatingTo and LoginViaBiometricsAsync write as their
                // final step; setting the same address twice raises no second notification.
                if (string.Equals(_url, value)) { return; }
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
                if (string.Equals(_htmlContent, value)) { return; }
                _htmlContent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reset to false on every navigation and set true only for a non-http address ending in
        /// .pdf on Android.
        /// </summary>
        private bool _showPDFViewer;
        public bool ShowPDFViewer
        {
            get { return _showPDFViewer; }
            set
            {
                if (_showPDFViewer == value) { return; }
                _showPDFViewer = value;
                OnPropertyChanged();
            }
        }

        private Action<string> _webAction;
        public Action<string> WebAction
        {
            get { return _webAction; }
            set
            {
                if (object.Equals(_webAction, value)) { return; }
                _webAction = value;
                OnPropertyChanged();
            }
        }

        private int _testModeHeight;
        public int TestModeHeight
        {
            get { return _testModeHeight; }
            set
            {
                if (_testModeHeight == value) { return; }
                _testModeHeight = value;
                OnPropertyChanged();
            }
        }

        private bool _showTabBar;
        public bool ShowTabBar
        {
            get { return _showTabBar; }
            set
            {
                if (_showTabBar == value) { return; }
                _showTabBar = value;
                OnPropertyChanged();
            }
        }


        //+ Commands

        private DelegateCommand _browserPageBackCommand;
        public DelegateCommand BrowserPageBackCommand
        {
            get { return _browserPageBackCommand; }
            set
            {
                if (object.Equals(_browserPageBackCommand, value)) { return; }
                _browserPageBackCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserBackCommand;
        public DelegateCommand BrowserBackCommand
        {
            get { return _browserBackCommand; }
            set
            {
                if (object.Equals(_browserBackCommand, value)) { return; }
                _browserBackCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserFwdCommand;
        public DelegateCommand BrowserFwdCommand
        {
            get { return _browserFwdCommand; }
            set
            {
                if (object.Equals(_browserFwdCommand, value)) { return; }
                _browserFwdCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserRefreshCommand;
        public DelegateCommand BrowserRefreshCommand
        {
            get { return _browserRefreshCommand; }
            set
            {
                if (object.Equals(_browserRefreshCommand, value)) { return; }
                _browserRefreshCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserIsNavigatingCommand;
        public DelegateCommand BrowserIsNavigatingCommand
        {
            get { return _browserIsNavigatingCommand; }
            set
            {
                if (object.Equals(_browserIsNavigatingCommand, value)) { return; }
                _browserIsNavigatingCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserIsNavigatedCommand;
        public DelegateCommand BrowserIsNavigatedCommand
        {
            get { return _browserIsNavigatedCommand; }
            set
            {
                if (object.Equals(_browserIsNavigatedCommand, value)) { return; }
                _browserIsNavigatedCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserOnErrorCommand;
        public DelegateCommand BrowserOnErrorCommand
        {
            get { return _browserOnErrorCommand; }
            set
            {
                if (object.Equals(_browserOnErrorCommand, value)) { return; }
                _browserOnErrorCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand<string> _browserIsNavigatingToGoCommand;
        public DelegateCommand<string> BrowserIsNavigatingToGoCommand
        {
            get { return _browserIsNavigatingToGoCommand; }
            set
            {
                if (object.Equals(_browserIsNavigatingToGoCommand, value)) { return; }
                _browserIsNavigatingToGoCommand = value;
                OnPropertyChanged();
            }
        }

        #region Browser Handlers
        /// <summary>
        /// Leaves this page through Prism navigation. The three handlers after it act inside the
        /// browser instead.
        /// </summary>
        async void OnBrowserPageBack()
        {
            await _navigationService.GoBackAsync();
        }

        async void OnBrowserBack()
        {
            // "BACK", "FWD" and "REFRESH" are the only messages sent; subscribers to
            // WebBarButtonEvent must match these exact strings.
            await SendBrowserMessage("BACK");
        }

        async void OnBrowserFwd()
        {
            await SendBrowserMessage("FWD");
        }

        async void OnBrowserRefresh()
        {
            await SendBrowserMessage("REFRESH");
        }

        async Task SendBrowserMessage(string message)
        {
            // Publishing runs on a thread-pool thread, and awaiting it means the handler finishes
            // only after Publish returns.
            await Task.Run(() =>
            {
                _eventAggregator.GetEvent<WebBarButtonEvent>().Publish(message);
            });
        }

        private void OnBrowserNavigated()
        {
            // Navigating sets IsBusy true, and either a completed navigation or an error clears
            // it. An error must be reported, or IsBusy stays true.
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

        private void OnNavigatingToGo(string url)
        {
        }
        #endregion

        #region Navigation Handlers

        /// <summary>
        /// Resolves, in order, the page config (from "key" or "item"), the back title ("from"),
        /// then the address ("url", the config's PageLink or a "link" parameter), and finally
        /// adjusts local files and PDFs. If neither "key" nor "item" is present, Config keeps
        /// whatever value it already had.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            TabBarData = _configService.Config.TabBarData;

            if (parameters.ContainsKey("key"))
            {
                string key = (string)parameters["key"];
                // A key of "licenses", for example, becomes the log source "LICENSES" for the
                // Track call and any later logging.
                LOG_SOURCE = key.ToUpper();
                Config = _configService.Config.GetPageConfig((string)parameters["key"]);
                // The tab bar follows the page config here; OnKeyboardIsVisible only hides and
                // restores it afterwards.
                ShowTabBar = Config.ShowTabBar;
                _logService.Track(LOG_SOURCE, "GOWebPage: " + Config.PageTitle);
            }
            else if (parameters.ContainsKey("item"))
            {
                // Pages opened from a list item build their own config with no tab bar, so
                // keyboard events leave them unchanged.
                var lpi = ((ListPageItem)parameters["item"]);
                Config = new PageConfig()
                {
                    PageTitle = lpi.Name,
                    PageLink = lpi.Link,
                    ShowPageBack = lpi.ShowPageBack,
                    ShowTabBar = false
                };
            }

            if (parameters.ContainsKey("from"))
            {
                string backTitle = (string)parameters["from"];
                // A blank or whitespace "from" value is ignored, leaving BackTitle and
                // PageBackVisible as they were.
                if (!string.IsNullOrWhiteSpace(backTitle))
                {
                    BackTitle = backTitle;
                    // The back button shows only when a back title exists and the page config
                    // allows it.
                    PageBackVisible = Config.ShowPageBack;
                }
            }

            string url;
            if (parameters.ContainsKey("url"))
            {
                // An explicit "url" parameter takes priority and skips the config lookup, the
                // biometric flow and the "link" parameter.
                url = ((string)parameters["url"]);
            }
            else
            {
                if (Config.PageLink != null)
                {
                    // A flag persisted in settings that is set before the biometric prompt and
                    // cleared on the branches below that found a primary user. While it is set, a
                    // purchase page loads its plain link without prompting.
                    var busy = CrossSettings.Current.GetValueOrDefault("IsBiometricsBusy", false);
                    // Only these two page links can trigger biometric login; every other PageLink
                    // resolves directly through GetUrl.
                    if ((Config.PageLink == "HUNT_PURCHASE") || (Config.PageLink == "PURCHASE_LICENSE"))
                    {
                        if (_configService.Config.UseBiometrics && !busy)
                        {
                            CrossSettings.Current.AddOrUpdateValue("IsBiometricsBusy", true);
                            var user = await _licenseService.GetPrimaryUser();
                            if (user != null)
                            {
                                // Biometric login needs two settings to be true: a per-customer
                                // setting keyed by the customer id, and the global
                                // "IsBiometricsEnabled" setting.
                                var enabled = CrossSettings.Current.GetValueOrDefault(user.customerId, false);
                                var isAvailable = await DependencyService.Get<IBiometricAuthenticateService>().isBiometricsAvailableAsync();
                                if (CrossSettings.Current.GetValueOrDefault("IsBiometricsEnabled", false) && enabled)
                                {
                                    // The message is "Login", and the prompt asks whether to log
                                    // in as the user's name. DisplayAlertAsync returns true for
                                    // "OK" and false for "Cancel".
                                    var ans = await _dialogService.DisplayAlertAsync("Do you want to login as " + user.Name, "Login", "OK","Cancel");
                                    if (ans)
                                    {
                                        // The flag is cleared before the scan starts, so the flag
                                        // does not stay set whether the scan matches or not.
                                        CrossSettings.Current.AddOrUpdateValue("IsBiometricsBusy", false);
                                        var isMatch = await DependencyService.Get<IBiometricAuthenticateService>().DoBiometricsAsync();
                                        if (isMatch)
                                        {
                                            // LoginViaBiometricsAsync sets Url itself. Returning
                                            // here skips the local-file and PDF handling, which
                                            // the token login link never needs.
                                            await LoginViaBiometricsAsync();
                                            return;
                                        }
                                        else
                                        {
                                            // On a failed scan the purchase link is loaded, but
                                            // pointed at the log-off page so that any existing
                                            // server session is cleared first.
                                            url = _configService.Config.GetUrl(Config.PageLink);
                                            //Log off to clear session
                                            if (url.Contains("customerlookup.aspx"))
                                            {
                                                // The match is case-sensitive: only the
                                                // all-lowercase or Pascal-case page name is
                                                // rewritten, so "/customerlookup.aspx?a=1" becomes
                                                // "/Logoff.aspx?a=1", and other casings pass
                                                // unchanged.
                                                url = url.Replace("customerlookup", "Logoff");
                                            }
                                            else if (url.Contains("CustomerLookup.aspx"))
                                            {
                                                url = url.Replace("CustomerLookup", "Logoff");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A cancelled prompt also clears the flag and loads the
                                        // log-off form of the link, the same result as a failed
                                        // scan.
                                        CrossSettings.Current.AddOrUpdateValue("IsBiometricsBusy", false);
                                        url = _configService.Config.GetUrl(Config.PageLink);
                                        //Log off to clear session
                                        if (url.Contains("customerlookup.aspx"))
                                        {
                                            url = url.Replace("customerlookup", "Logoff");
                                        }
                                        else if (url.Contains("CustomerLookup.aspx"))
                                        {
                                            url = url.Replace("CustomerLookup", "Logoff");
                                        }
                                    }
                                }
                                else
                                {
                                    // When either biometric setting is off, there is no prompt;
                                    // the link is still rewritten to the log-off page.
                                    CrossSettings.Current.AddOrUpdateValue("IsBiometricsBusy", false);
                                    url = _configService.Config.GetUrl(Config.PageLink);
                                    //Log off to clear session
                                    if (url.Contains("customerlookup.aspx"))
                                    {
                                        url = url.Replace("customerlookup", "Logoff");
                                    }
                                    else if (url.Contains("CustomerLookup.aspx"))
                                    {
                                        url = url.Replace("CustomerLookup", "Logoff");
                                    }
                                }

                            }
                            else
                            {
                                //Shouldn't ever get here
                                url = _configService.Config.GetUrl(Config.PageLink);
                            }
                        }
                         else
                        {
                            // Biometrics are off in the app config, or another prompt has the flag
                            // set, so the plain purchase link is used.
                            url = _configService.Config.GetUrl(Config.PageLink);
                        }
                    }
                    else
                    {
                        url = _configService.Config.GetUrl(Config.PageLink);
                    }
                }
                else
                {
                    // A config without PageLink can take its address from the "link" parameter.
                    // The optional "title" and "redirecttoexternal" values then update that same
                    // config.
                    if (parameters.ContainsKey("link"))
                    {
                        url = _configService.Config.GetUrl((string)parameters["link"]);
                        if (parameters.ContainsKey("title")) {
                            Config.PageTitle = (string)parameters["title"];
                        }
                        bool redirect;
                        // bool.TryParse ignores case, so "True" or "false" applies, while any
                        // other text leaves RedirectToExternalBrowser unchanged.
                        if (parameters.ContainsKey("redirecttoexternal") && bool.TryParse((string)parameters["redirecttoexternal"], out redirect)) {
                            Config.RedirectToExternalBrowser = redirect;
                        }
                    }
                    else
                    {
                        // With no address available, an error dialog is shown and Url keeps its
                        // previous value.
                        await _dialogService.DisplayAlertAsync("Configuration Error", "Unable to find link", "OK");
                        return;
                    }
                 }
            }

            ShowPDFViewer = false;
            string localPath = url;

            // The check ignores case and matches both http and https, so only local paths fall
            // into this block.
            if (!localPath.ToLower().StartsWith("http"))
            {
                // On Android, a local PDF turns on the PDF viewer flag; on iOS, a local path is
                // made absolute under the file service's root.
                if (localPath.ToLower().EndsWith(".pdf") && Device.RuntimePlatform == "Android")
                {
                    ShowPDFViewer = true;
                }
                if (Device.RuntimePlatform == "iOS")
                {
                    // For example, "docs/guide.pdf" is joined onto _fileService.RootPath; a path
                    // that is already rooted replaces the root, as Path.Combine does.
                    localPath = Path.Combine(_fileService.RootPath, localPath);
                }
            }

            // On Android every address ending in .pdf, local or remote, is wrapped in the Google
            // Docs viewer address with the original path as its url query value.
            if (localPath.ToLower().EndsWith(".pdf") && Device.RuntimePlatform == "Android")
            {
                localPath = string.Format("https://docs.google.com/viewer?url={0}", localPath);
            }
            Url = localPath;
        }

        /// <summary>
        /// Runs only while "IsBiometricsEnabled" is set; otherwise nothing happens, and because the
        /// caller has already returned, Url keeps its previous value.
        /// </summary>
        private async Task LoginViaBiometricsAsync()
        {
            if (CrossSettings.Current.GetValueOrDefault("IsBiometricsEnabled", false))
            {
                // The primary user is fetched again rather than passed in from the caller.
                var customerId = (await _licenseService.GetPrimaryUser()).customerId;
                var deviceId = CrossSettings.Current.GetValueOrDefault("DeviceId", "");
                var getLoginTokenUrl = _configService.Config.GetUrl("GETLOGINTOKEN");
                var biometricsReferringUrl = _configService.Config.GetUrl("BIOMETRICS_REQUESTING_URL");
                var loginRequest = new LoginTokenRequest
                {
                    CustomerId = customerId,
                    DeviceId = deviceId,
                    RequestingUrl = biometricsReferringUrl
                };

                // Indented formatting only adds whitespace; the request carries the customer id,
                // the stored device id (empty if none) and the configured requesting URL.
                var loginRequestJson = JsonConvert.SerializeObject(loginRequest, Formatting.Indented);
                // The JSON is posted to the configured GETLOGINTOKEN address together with the
                // config's AuthString.
                var loginTokenResult = await webUtil.MakeWebRequest(getLoginTokenUrl, loginRequestJson, _configService.Config.AuthString);
                // The returned object is round-tripped through a JObject so that its fields map
                // onto LoginTokenResponse by name.
                var result = JObject.FromObject(loginTokenResult).ToObject<LoginTokenResponse>();

                //call wormhole login biometrics
                string accountsLink = _configService.Config.GetUrl(Config.PageLink);
                // With base "A", token "T", referrer "R" and customer "C", this gives
                // "A/Licensing/CustomerLookup.aspx?session=T&referrer=R&cid=C", with the values
                // inserted unencoded.
                string fullLink = string.Format("{0}/Licensing/CustomerLookup.aspx?session={1}&referrer={2}&cid={3}", accountsLink, result.loginToken, loginRequest.RequestingUrl, result.customerId);

                // Setting Url directly bypasses the PDF and local-path handling at the end of
                // OnNavigatingTo.
                Url = fullLink;

                //dont want this anymore
                loginRequest = null;
            }
        }
        #endregion
    }
}
