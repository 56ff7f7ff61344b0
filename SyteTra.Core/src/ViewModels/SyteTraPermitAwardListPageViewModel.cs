/*
 * Shows the permit awards stored for one customer and permit type, and sends the user back when
 * there are none. OnNavigatedTo reads CustomerId and PermitTypeId from the navigation parameters.
 * GetStoredPermitAwards then looks them up in the permit service's Permits list and fills
 * PermitAwards and HasPermitAwards, and CheckForPermits pops the page if the list is empty. A
 * RefreshPermitsEvent subscription reruns the same lookup on a thread-pool task. Picking an item
 * clears the selection and navigates to the permit view page, passing the award and both ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraPermitAwardListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Source tag passed to the log service's Track call in the constructor.
        /// </summary>
        protected const string LOG_SOURCE = "PERMITAWARD_LIST";

        private string _pageBackgroundImage;
        private Color _pageBackgroundFilter;
        private IPermitService _permitService;
        private INotificationService _notificationService;
        private ILogService _logService;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        /// <summary>
        /// Plain public field with no change notification. It is the lookup key in
        /// GetStoredPermitAwards and is forwarded when navigating to an item; it stays 0 until
        /// navigation parameters set it.
        /// </summary>
        public int CustomerId;
        public int PermitTypeId;
        private bool _hasPermitAwards;
        private PermitInfo _permitInfo;
        private ObservableCollection<PermitAwardInfo> _permitAwards;
        public bool GoBack;
        private PermitAwardInfo _selectedItem;

        public string PageBackgroundImage
        {
            get { return _pageBackgroundImage; }
            private set
            {
                // Ordinal comparison, so assigning an equal string raises no PropertyChanged.
                if (string.Equals(_pageBackgroundImage, value, StringComparison.Ordinal))
                    return;
                _pageBackgroundImage = value;
                OnPropertyChanged(nameof(PageBackgroundImage));
            }
        }

        public Color PageBackgroundFilter
        {
            get { return _pageBackgroundFilter; }
            set
            {
                if (_pageBackgroundFilter == value)
                    return;
                _pageBackgroundFilter = value;
                OnPropertyChanged(nameof(PageBackgroundFilter));
            }
        }

        public bool HasPermitAwards
        {
            get { return _hasPermitAwards; }
            set
            {
                if (_hasPermitAwards == value)
                    return;
                _hasPermitAwards = value;
                OnPropertyChanged(nameof(HasPermitAwards));
            }
        }

        public PermitInfo PermitInfo
        {
            get { return _permitInfo; }
            set
            {
                if (Equals(_permitInfo, value))
                    return;
                _permitInfo = value;
                OnPropertyChanged(nameof(PermitInfo));
            }
        }

        public ObservableCollection<PermitAwardInfo> PermitAwards
        {
            get { return _permitAwards; }
            set
            {
                if (Equals(_permitAwards, value))
                    return;
                _permitAwards = value;
                OnPropertyChanged(nameof(PermitAwards));
            }
        }

        public SyteTraPermitAwardListPageViewModel(IPermitService permitService, INotificationService notificationService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            _permitService = permitService;
            _notificationService = notificationService;
            _logService = logService;
            _navigationService = navigationService;
            _dialogService = dialogService;

            // Builds the resource path as "{AppName}.Resources.{value}", where value is the
            // application resource stored under MyLicensesPageBackgroundImage.
            PageBackgroundImage = string.Format("{0}.Resources.{1}", CoreApp.AppName, ((Application)CoreApp.App).Resources["MyLicensesPageBackgroundImage"]);
            _logService.Track(LOG_SOURCE, " Page", (Dictionary<string, string>)null);
            PageTitle = "My Limited Entry";

            // The event carries no payload. Each publish reloads the awards off the UI thread;
            // CheckForPermits is not called here, so a refresh that empties the list leaves the
            // page open.
            _eventAggregator.GetEvent<RefreshPermitsEvent>().Subscribe(() =>
            {
                Task.Run(async () => await GetStoredPermitAwards());
            });
        }

        public PermitAwardInfo SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                // Setting SelectedItem to null re-enters this setter, raises PropertyChanged for
                // null and stops at the null check. Navigation then uses the captured value, and
                // the cleared selection lets the same row be tapped again.
                if (_selectedItem != null)
                {
                    SelectedItem = null;
                    Task.Run(async () => await NavigateToItem(value));
                }
            }
        }

        private async Task NavigateToItem(PermitAwardInfo permitAward)
        {
            var parameters = new NavigationParameters();
            parameters.Add("permitAward", permitAward);
            parameters.Add("customerId", CustomerId);
            parameters.Add("permitTypeId", PermitTypeId);

            // NavigateToItem runs from Task.Run, so the navigation call is marshalled back to the
            // main thread. The false and true arguments request non-modal, animated navigation.
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _navigationService.NavigateAsync("SyteTraPermitViewPage", parameters, false, true);
                });
            });
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Applied only when the licensing config gives a non-blank hex string; otherwise the
            // filter keeps its default Color.
            string backgroundFilter = _configService.Config.LicensingConfig.BackgroundFilter;
            if (!string.IsNullOrWhiteSpace(backgroundFilter))
            {
                PageBackgroundFilter = Color.FromHex(backgroundFilter);
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Both keys must be present, or the previous ids are kept. Each value must be a boxed
            // int, or the cast throws.
            if (parameters.ContainsKey("customerId") && parameters.ContainsKey("permitTypeId"))
            {
                CustomerId = (int)parameters["customerId"];
                PermitTypeId = (int)parameters["permitTypeId"];
            }
            // The lookup must finish before the check, because CheckForPermits reads
            // HasPermitAwards.
            await GetStoredPermitAwards();
            CheckForPermits();
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        private async void CheckForPermits()
        {
            if (!HasPermitAwards)
            {
                // Pops this page, animated and with no parameters, when no awards were found.
                await _navigationService.GoBackAsync(null, null, true);
            }
        }

        public async Task GetStoredPermitAwards()
        {
            // Takes the first stored entry for the customer, then the first permit of that type
            // inside it. For example, if customer 5 holds permit types 1 and 2 and PermitTypeId is
            // 3, PermitInfo becomes null and the list ends up empty.
            var storedPermit = _permitService.Permits.FirstOrDefault(x => x.CustomerId == CustomerId);
            PermitInfo = storedPermit == null ? null : storedPermit.Permits.FirstOrDefault(x => x.PermitTypeId == PermitTypeId);

            if (PermitInfo != null)
            {
                // Wraps the awards in a new collection, so the bound list is replaced as a whole
                // and PermitAwards raises PropertyChanged.
                PermitAwards = new ObservableCollection<PermitAwardInfo>(PermitInfo.PermitAwards);
            }
            else
            {
                PermitAwards = new ObservableCollection<PermitAwardInfo>();
            }

            // Drives CheckForPermits: false sends the user back after navigation.
            HasPermitAwards = PermitAwards.Any();
        }
    }
}
