/*
 * View model for a page that shows a web page for one location inside the app. When the page is
 * navigated to, it reads the location from the navigation parameters, uses its title as the page
 * title and builds the page link by formatting a configured URL template with the location's
 * description. Toolbar back, forward and refresh commands do not touch the web view directly: they
 * publish a text message on a shared event for whichever component subscribes. Navigating,
 * navigated and error commands switch the busy flag that drives the loading state.
 */
using SyteTra.Core.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using SyteTra.Logging.Interfaces;

namespace SyteTra.Core.ViewModels {
    public class SyteTraSeasDetailPageViewModel : ViewModelBase {
        private ILocationViewModel _locationViewModel;
        private string _seasPageLink;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILogService _logService;
        private string LOG_SOURCE = "SEA_DETAIL";

        /// <summary>
        /// Each command is bound to its handler once, here. The track entry is written once per
        /// instance, not once per visit to the page.
        /// </summary>
        public SyteTraSeasDetailPageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator) : base(configService, eventAggregator) {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _logService = logService;
            BrowserPageBackCommand = new DelegateCommand(OnBrowserPageBack);
            BrowserBackCommand = new DelegateCommand(OnBrowserBack);
            BrowserFwdCommand = new DelegateCommand(OnBrowserFwd);
            BrowserRefreshCommand = new DelegateCommand(OnBrowserRefresh);
            BrowserIsNavigatedCommand = new DelegateCommand(OnBrowserNavigated);
            BrowserIsNavigatingCommand = new DelegateCommand(OnBrowserNavigating);
            BrowserOnErrorCommand = new DelegateCommand(OnBrowserError);

            _logService.Track(LOG_SOURCE, "Seas Detail Page", null);
        }

        /// <summary>
        /// Leaves this page through the app's navigation stack, as opposed to the browser history
        /// moved by the back command.
        /// </summary>
        private async void OnBrowserPageBack() {
            await _navigationService.GoBackAsync();
        }
         
        /// <summary>
        /// Publishes "BACK"; forward and refresh below follow the same pattern with "FWD" and
        /// "REFRESH". The subscriber must match these exact strings.
        /// </summary>
        private async void OnBrowserBack() {
            await SendBrowserMessage("BACK");
        }
         
        private async void OnBrowserFwd() {
            await SendBrowserMessage("FWD");
        }
         
        private async void OnBrowserRefresh() {
            await SendBrowserMessage("REFRESH");
        }

        /// <summary>
        /// A failed load clears the busy flag in the same way a finished load does, so the loading
        /// indicator does not stay on after an error.
        /// </summary>
        private async void OnBrowserError() {
            IsBusy = false;
        }

        /// <summary>
        /// The publish runs on a thread-pool thread through Task.Run. Subscribers that use Prism's
        /// default publisher-thread option therefore run on that worker thread and not on the UI
        /// thread.
        /// </summary>
        private async Task SendBrowserMessage(string message) {
            await Task.Run(() => {
                _eventAggregator.GetEvent<WebBarButtonEvent>().Publish(message);
            });
        }

        private async void OnBrowserNavigated() {
            IsBusy = false;
        }

        /// <summary>
        /// Set to true when a load starts. It is cleared by the navigated or error handlers.
        /// </summary>
        private async void OnBrowserNavigating() {
            IsBusy = true;
        }

        /// <summary>
        /// If the "location" key is missing, the title and link from any earlier visit stay as they
        /// were. The cast throws if the value under that key is not an ILocationViewModel.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters) {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey("location")) {
                LocationViewModel = (ILocationViewModel) parameters["location"];
                PageTitle = LocationViewModel.Title;


                // For example, a template "base/{0}" and a description "north" give "base/north".
                // Setting the link raises a change only when the text differs.
                SeasPageLink = string.Format(_configService.Config.GetUrl("SEASDATAURL"), LocationViewModel.Description);
            }
        }
         
        #region --- public properties ---

        private ILocationViewModel LocationViewModel { get { return _locationViewModel; } set { if (Equals(_locationViewModel, value)) return; _locationViewModel = value; OnPropertyChanged(); } }

        /// <summary>
        /// string.Equals makes this an ordinal comparison. Assigning the same URL again raises no
        /// change notification, so a bound view sees no new value.
        /// </summary>
        public string SeasPageLink { get { return _seasPageLink; } set { if (string.Equals(_seasPageLink, value)) return; _seasPageLink = value; OnPropertyChanged(); } }

        private bool _enableBack;
        /// <summary>
        /// Both flags start false and change only through their setters. Each setter notifies only
        /// on a real change.
        /// </summary>
        public bool EnableBack { get { return _enableBack; } set { if (_enableBack == value) return; _enableBack = value; OnPropertyChanged(); } }

        private bool _enableFwd;
        public bool EnableFwd { get { return _enableFwd; } set { if (_enableFwd == value) return; _enableFwd = value; OnPropertyChanged(); } }

        private bool _pageBackVisible;
        public bool PageBackVisible { get { return _pageBackVisible; } set { if (_pageBackVisible == value) return; _pageBackVisible = value; OnPropertyChanged(); } }

        private string _backTitle;
        public string BackTitle { get { return _backTitle; } set { if (string.Equals(_backTitle, value)) return; _backTitle = value; OnPropertyChanged(); } }

        private DelegateCommand _browserPageBackCommand;
        /// <summary>
        /// These commands are set once in the constructor. Assigning the same instance again raises
        /// no notification.
        /// </summary>
        public DelegateCommand BrowserPageBackCommand {
            get { return _browserPageBackCommand; }
            set { if (Equals(_browserPageBackCommand, value)) return;  _browserPageBackCommand = value; OnPropertyChanged(); }
        }

        private DelegateCommand _browserBackCommand;
        public DelegateCommand BrowserBackCommand {
            get { return _browserBackCommand; }
            set {
                if (Equals(_browserBackCommand, value)) return;
                _browserBackCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserFwdCommand;
        public DelegateCommand BrowserFwdCommand {
            get { return _browserFwdCommand; }
            set {
                if (Equals(_browserFwdCommand, value)) return;
                _browserFwdCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserRefreshCommand;
        public DelegateCommand BrowserRefreshCommand {
            get { return _browserRefreshCommand; }
            set {
                if (Equals(_browserRefreshCommand, value)) return;
                _browserRefreshCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserIsNavigatingCommand;
        /// <summary>
        /// Pairs with the navigated command below: one sets IsBusy and the other clears it.
        /// </summary>
        public DelegateCommand BrowserIsNavigatingCommand {
            get { return _browserIsNavigatingCommand; }
            set {
                if (Equals(_browserIsNavigatingCommand, value)) return;
                _browserIsNavigatingCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserIsNavigatedCommand;
        public DelegateCommand BrowserIsNavigatedCommand {
            get { return _browserIsNavigatedCommand; }
            set {
                if (Equals(_browserIsNavigatedCommand, value)) return;
                _browserIsNavigatedCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _browserOnErrorCommand;
        public DelegateCommand BrowserOnErrorCommand {
            get { return _browserOnErrorCommand; }
            set {
                if (Equals(_browserOnErrorCommand, value)) return;
                _browserOnErrorCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion
    }
}
