/*
 * Drives a page that lists the harvest tags of a chosen stored license and, as a second view, the
 * game check records sent for it. The constructor loads stored licenses in the background and
 * subscribes to location messages and to tag-update and resume events, both of which recompute the
 * tag list. On navigation, DoNavigatedTo checks for licenses, selects a lone license, reads the
 * location, fetches harvest tags when a tags URL is configured and the device is online, and then
 * processes offline game checks. LicenseByCustomerId then filters the tags. Picking a license or a
 * filter button re-runs the tag filter and the history refresh.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Core.Models;
using Newtonsoft.Json;
using Prism.Navigation;
using Prism.Services;
using Prism.Events;
using Xamarin.Forms;
using Prism.Commands;
using Acr.UserDialogs;
using Xamarin.Forms.Maps;
using SyteTra.Core.Interfaces;
using Plugin.Connectivity;
using SyteTra.Core.Events;

namespace SyteTra.Core.ViewModels
{
    public class BriveLiomeCheckTagPageViewModel : LocationViewModelBase
    {
        private ILocationService _locationService;
        private ILicenseService _licenseService;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private IGameCheckService _gameCheckService;
        private IPageDialogService _pageDialogService;

        public BriveLiomeCheckTagPageViewModel(
            IGameCheckService gameCheckService,
            IPageDialogService pageDialogService,
            ILicenseService licenseService,
            ILocationService locationService,
            INavigationService navigationService,
            IPageDialogService dialogService,
            IConfigService configService,
            IEventAggregator eventAggregator
            ) : base(configService, eventAggregator)
        {
            _gameCheckService = gameCheckService;
            _licenseService = licenseService;
            _locationService = locationService;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _pageDialogService = pageDialogService;

            // ExistingLicenses starts as an empty collection and is replaced when
            // SetExistingLicenses finishes. Until then, any code that reads it sees zero licenses.
            ExistingLicenses = new ObservableCollection<StoredLicenseMini>();
            FilterButtonCommand = new DelegateCommand<string>(OnFilterButtonCommand);
            FullPageMessageButtonCommand = new DelegateCommand(OnFullPageMessageOkCommand);
            PageTitle = "Notch Tags";
            RefreshCommand = new DelegateCommand(OnRefreshCommand);

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", (sender, args) =>
            {
                try
                {
                    // A position is dropped when either coordinate is exactly zero, so (45.2, 0)
                    // and (0, 0) both leave CurrentPosition unchanged.
                    if (args.Latitude != 0 && args.Longitude != 0)
                    {
                        CurrentPosition = args;
                    }
                }
                catch (Exception e)
                {
                    ShowPrimaryErrorMessage();
                }
            });
            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationError", (sender, args) =>
            {
                ShowLocationErrorMessage();
            });
            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationServiceNotEnabled", (sender, args) =>
            {
                ShowLocationServiceErrorMessage();
            });

            // Both events recompute the visible tags from the stored harvest tags of the selected
            // license. Nothing happens until a license has been selected.
            _eventAggregator.GetEvent<TagUpdateEvent>().Subscribe(OnTagUpdated);
            _eventAggregator.GetEvent<ApplicationResumeEvent>().Subscribe(OnApplicationResume);

            SetExistingLicenses();
        }

        void OnTagUpdated()
        {
            LicenseByCustomerId();
        }

        void OnApplicationResume()
        {
            LicenseByCustomerId();
        }

        /// <summary>
        /// Buttons "0" to "2" show the tag list and re-filter it by CurrentFilterButton. Button "3"
        /// hides the tag list and its empty-list message and shows the game check history instead.
        /// Any other value is ignored.
        /// </summary>
        async void OnFilterButtonCommand(string button)
        {
            switch (button)
            {
                case "0":
                case "1":
                case "2":
                    ShowMobileHistoryList = false;
                    CurrentFilterButton = button;
                    TagStackIsVisible = true;
                    await LicenseByCustomerId();
                    break;
                case "3":
                    ShowNoTagsMessage = false;
                    TagStackIsVisible = false;
                    ShowMobileHistoryList = true;
                    RefreshList();
                    break;
            }
        }

        private StoredHarvestTag _selectedItem;
        public StoredHarvestTag SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // A null assignment is ignored, so the current item stays set when the view clears
                // its selection.
                if (Equals(_selectedItem, value)) return;
                if (value == null) return;
                _selectedItem = value;
                OnPropertyChanged();
                // Only tags that are not pending and have no confirmation number open the check
                // page, with the tag passed under the key "harvestTag". Navigation is posted to
                // the main thread and is animated.
                if (_selectedItem.Pending == false && _selectedItem.ConfirmationNumber == null)
                {
                    SelectedItem = null;
                    var p = new NavigationParameters();                    
                    p.Add("harvestTag", _selectedItem);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _navigationService.NavigateAsync("BriveLiomeCheckPage", p, null, true);
                    });
                }
            }
        }

        /// <summary>
        /// This is the default handler for the full-page message button. DoNavigatedTo replaces the
        /// command with its own handler that hides the message and navigates back.
        /// </summary>
        async void OnFullPageMessageOkCommand()
        {
            ShowingFullPageMessage = false;
            await _navigationService.GoBackAsync(null, null, true);
        }

        /// <summary>
        /// Starts at "0", so the first tag list shows only tags whose Notched is false. The
        /// comparison ignores case.
        /// </summary>
        private string _currentFilterButton = "0";
        public string CurrentFilterButton
        {
            get { return _currentFilterButton; }
            set
            {
                if (string.Equals(_currentFilterButton, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _currentFilterButton = value;
                OnPropertyChanged(nameof(CurrentFilterButton));
            }
        }

        private LocationModel _locationModel;
        public LocationModel locationModel
        {
            get
            {
                return _locationModel;
            }
            set
            {
                if (Equals(_locationModel, value))
                {
                    return;
                }
                _locationModel = value;
                OnPropertyChanged(nameof(locationModel));
            }
        }

        private ObservableCollection<StoredLicenseMini> _existingLicenses;
        public ObservableCollection<StoredLicenseMini> ExistingLicenses
        {
            get
            {
                return _existingLicenses;
            }
            set
            {
                if (Equals(_existingLicenses, value))
                {
                    return;
                }
                _existingLicenses = value;
                OnPropertyChanged(nameof(ExistingLicenses));
            }
        }

        private ObservableCollection<StoredHarvestTag> _harvestTags;
        public ObservableCollection<StoredHarvestTag> HarvestTags
        {
            get
            {
                return _harvestTags;
            }
            set
            {
                if (Equals(_harvestTags, value))
                {
                    return;
                }
                _harvestTags = value;
                // The empty-list flag is derived here so that it follows every replacement of the
                // list, including a null one.
                ShowNoTagsMessage = (_harvestTags == null || _harvestTags.Count == 0);
                RaisePropertyChanged("HarvestTags");
                RaisePropertyChanged("ShowNoTagsMessage");
            }
        }

        private bool _showNoTagsMessage;
        public bool ShowNoTagsMessage
        {
            get { return _showNoTagsMessage; }
            set
            {
                if (_showNoTagsMessage == value)
                {
                    return;
                }
                _showNoTagsMessage = value;
                OnPropertyChanged(nameof(ShowNoTagsMessage));
            }
        }

        private bool _showMobileHistoryButton;
        public bool ShowMobileHistoryButton
        {
            get { return _showMobileHistoryButton; }
            set
            {
                if (_showMobileHistoryButton == value)
                {
                    return;
                }
                _showMobileHistoryButton = value;
                OnPropertyChanged(nameof(ShowMobileHistoryButton));
            }
        }

        private bool _showMobileHistoryList;
        public bool ShowMobileHistoryList
        {
            get { return _showMobileHistoryList; }
            set
            {
                if (_showMobileHistoryList == value)
                {
                    return;
                }
                _showMobileHistoryList = value;
                OnPropertyChanged(nameof(ShowMobileHistoryList));
            }
        }

        private bool _tagStackIsVisible = true;
        public bool TagStackIsVisible
        {
            get { return _tagStackIsVisible; }
            set
            {
                if (_tagStackIsVisible == value)
                {
                    return;
                }
                _tagStackIsVisible = value;
                OnPropertyChanged(nameof(TagStackIsVisible));
            }
        }

        private int _customerId = 0;
        public int CustomerId
        {
            get { return _customerId; }
            private set
            {
                if (_customerId == value)
                {
                    return;
                }
                _customerId = value;
                OnPropertyChanged(nameof(CustomerId));
            }
        }

        /// <summary>
        /// On Android with location services off, the method stops after showing the error, so
        /// harvest tags are not fetched and unsent game checks are not processed.
        /// </summary>
        private async Task DoNavigatedTo()
        {
            // The null-conditional comparison is false for a null collection, so only an empty,
            // non-null collection shows the "No Stored Licenses" page.
            if (ExistingLicenses?.Count < 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    FullPageMessageTitle = "No Stored Licenses";
                    FullPageMessageText = "You must have a license stored in order to perform a game check";
                    FullPageMessageButtonText = "OK";
                    FullPageMessageButtonCommand = new DelegateCommand(() => {
                        ShowingFullPageMessage = false;
                        var p = new NavigationParameters();
                        p.Add("from", "Home");
                        _navigationService.GoBackAsync(null, null, true);
                    });
                    ShowingFullPageMessage = true;
                });
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Exactly one license is selected automatically, and through the SelectedLicense
                // setter this loads its tags and its history.
                if (ExistingLicenses.Count == 1)
                {
                    SelectedLicense = ExistingLicenses[0];
                }
            });

            locationModel = new LocationModel();

            if (Device.RuntimePlatform == Device.Android && !_locationService.IsLocationEnabled)
            {
                ShowLocationServiceErrorMessage();
                return;
            }
            // The location is read only when permission is granted and location is enabled.
            if (await GetLocationPermission() && GetLocationEnabled())
            {
                await locationModel.GetLocation();
            }

            // Tags are fetched only when HARVESTTAGSURL is configured and the device reports a
            // connection. IsBusy covers just that fetch.
            if (!string.IsNullOrEmpty(_configService.Config.GetUrl("HARVESTTAGSURL")) && CrossConnectivity.Current.IsConnected)
            {
                IsBusy = true;
                await _licenseService.RefreshHarvestTags();
                IsBusy = false;
            }

            // Runs whether or not the tag fetch happened: it sends offline game checks and then
            // reloads the history.
            ProcessUnsent();
        }

        private async void SetExistingLicenses()
        {
            try // don't blow-up the app startup
            {
                // Load Existing Licenses in the background
                List<StoredLicenseMini> existingLicensesResult = await _licenseService.GetExistingLicensesMini();
                // A null result keeps the current collection rather than clearing it.
                if (existingLicensesResult != null)
                {
                    ExistingLicenses = new ObservableCollection<StoredLicenseMini>(existingLicensesResult);
                }
            }
            catch {}
        }

        StoredLicenseMini _selectedLicense;

        public StoredLicenseMini SelectedLicense
        {
            get { return _selectedLicense; }
            set
            {
                // Assigning the same license again skips the reload but still sets
                // ShowMobileHistoryButton. Assigning null while a license is selected returns
                // early and changes nothing.
                if (_selectedLicense != value)
                {
                    if (value != null) { 
                        _selectedLicense = value;
                        OnPropertyChanged();
                        LicenseByCustomerId();
                        // CustomerId is set after the tag filter, which reads SelectedLicense
                        // directly. It is set before RefreshList, which chooses the per-customer
                        // history only when CustomerId is above 0.
                        CustomerId = Convert.ToInt32(_selectedLicense?.CustomerId);
                        RefreshList();
                    }
                    else
                    {
                        return;
                    }
                }
                ShowMobileHistoryButton = (value != null) ? true : false;
            }
        }

        /// <summary>
        /// Keeps stored tags whose CustomerId matches the selected license and that are neither
        /// expired nor invalidated, then narrows them by the filter button: "0" keeps unnotched
        /// tags, "1" notched ones and "2" all of them. For example, with 5 matching tags of which 2
        /// are notched, "0" shows 3, "1" shows 2 and "2" shows 5.
        /// </summary>
        private async Task LicenseByCustomerId()
        {
            if (SelectedLicense != null)
            {
                List<StoredHarvestTag> licenses = _licenseService.GetExistingHarvestTags();
                IEnumerable<StoredHarvestTag> temp = licenses?.Where(x =>(x.CustomerId == SelectedLicense.CustomerId && x.Expired == false && x.IsInvalidated == false && x.IsExpired == false));

                // temp is null only when the service returned null. An empty list still yields an
                // empty collection through the branch above.
                if (temp != null)
                {
                    switch (CurrentFilterButton)
                    {
                        case "0":
                            temp = temp.Where(x => x.Notched == false);
                            break;
                        case "1":
                            temp = temp.Where(x => x.Notched == true);
                            break;
                    }
                    HarvestTags = new ObservableCollection<StoredHarvestTag>(temp);
                }
                else {
                    HarvestTags = new ObservableCollection<StoredHarvestTag>();
                }

                // An empty result hides the tag stack, while the HarvestTags setter has already
                // turned on ShowNoTagsMessage.
                TagStackIsVisible = (HarvestTags.Count > 0);
            }
        }

        GameCheckRecord _selectedGameItem;
        public GameCheckRecord SelectedGameItem
        {
            get { return _selectedGameItem; }
            set
            {
                if (Equals(_selectedGameItem, value)) return;
                _selectedGameItem = value;
                OnPropertyChanged();
                // A non-null selection is raised and then immediately reset to null, so a tapped
                // history row does not stay selected.
                if (_selectedGameItem == null) return;
                SelectedGameItem = null;
            }
        }

        /// <summary>
        /// With a customer id above 0, the history holds that customer's records with the newest
        /// SentDate first; otherwise it holds all records ordered by HarvestRecordID descending. A
        /// failed refresh shows the offline alert and leaves the existing list in place, and
        /// exceptions are swallowed.
        /// </summary>
        async void RefreshList()
        {
            try {
                IsBusy = true;
                if (await _gameCheckService.Refresh()){
                    if (CustomerId > 0) { 
                        GameCheckList = new ObservableCollection<GameCheckRecord>(_gameCheckService.Records.Where(x => x.Data.CustomerId == Convert.ToInt32(_selectedLicense.CustomerId)).OrderByDescending(y => y.SentDate));
                    } else {
                        GameCheckList = new ObservableCollection<GameCheckRecord>(_gameCheckService.Records.OrderByDescending(y => y.HarvestRecordID));
                    }
                    IsBusy = false;
                } else {
                    await _pageDialogService.DisplayAlertAsync("Unable to connect to the internet, please update your tags at a later time.", "You may still report on tags that are available in offline mode.", "OK");
                }
            } catch (Exception e){}
        }

        private ObservableCollection<GameCheckRecord> _gameCheckList;
        public ObservableCollection<GameCheckRecord> GameCheckList
        {
            get { return _gameCheckList; }
            set
            {
                if (Equals(_gameCheckList, value))
                {
                    return;
                }
                _gameCheckList = value;
                OnPropertyChanged(nameof(GameCheckList));
            }
        }

        DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get { return _refreshCommand; }
            set
            {
                if (Equals(_refreshCommand, value)) return;
                _refreshCommand = value;
                OnPropertyChanged();
            }
        }

        DelegateCommand<string> _filterButtonCommand;
        public DelegateCommand<string> FilterButtonCommand
        {
            get { return _filterButtonCommand; }
            set
            {
                if (Equals(_filterButtonCommand, value)) return;
                _filterButtonCommand = value;
                OnPropertyChanged();
            }
        }

        async void OnRefreshCommand()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Offline checks are processed on a thread-pool thread when the device is
                // connected, and RefreshList is started from that same thread.
                await Task.Run(() => ProcessUnsent());
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync("No Internet Service", "You must have internet service in order to send harvest reports", "OK");
            }
        }

        void ProcessUnsent()
        {
            _gameCheckService.ProcessOfflineGameChecks();
            RefreshList();
        }

        private DelegateCommand _historyCommand;
        public DelegateCommand HistoryCommand
        {
            get { return _historyCommand; }
            private set
            {
                if (Equals(_historyCommand, value)) return;
                _historyCommand = value;
                OnPropertyChanged();
            }
        }
  

        /// <summary>
        /// The tag filter runs after DoNavigatedTo so that it sees any tags just fetched from the
        /// service. It also runs when DoNavigatedTo returned early.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await DoNavigatedTo();
            await LicenseByCustomerId();
        }

        private ICommand _onNotchCommand;
        public ICommand OnNotchCommand
        {
            get { return _onNotchCommand; }
            set
            {
                if (Equals(_onNotchCommand, value))
                {
                    return;
                }
                _onNotchCommand = value;
                OnPropertyChanged(nameof(OnNotchCommand));
            }
        }
    }
}
