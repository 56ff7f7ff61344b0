/*
 * Backs a page that lists game check records and can filter them by customer. The constructor
 * reads page settings from the config service and builds a picker list of "All" followed by each
 * stored license, in the same order as LocalLicenses. Navigation parameters can preset the
 * customer filter and the return-home flag. After navigation, and on refresh when online, offline
 * game checks are processed and the list is reloaded on a background task. Picking an entry sets
 * CustomerId and reloads, and leaving the page can publish a tab bar event for the first tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using System.Threading.Tasks;

namespace SyteTra.Core.ViewModels
{
    public class BriveLiomeCheckHistoryPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Customer filter: 0 shows all records, and any positive value keeps only records whose
        /// Data.CustomerId matches it.
        /// </summary>
        int _customerId;
        ObservableCollection<GameCheckRecord> _gameCheckList;
        DelegateCommand _refreshCommand;
        ObservableCollection<string> _customerList;
        bool _returnHome;
        int _selectedCustomerIndex;
        List<StoredLicense> _localLicenses;
        bool _toggleAccount;
        IGameCheckService _gameCheckService;
        IPageDialogService _pageDialogService;
        ILicenseService _licenseService;

        public BriveLiomeCheckHistoryPageViewModel(ILicenseService _licenseService, IGameCheckService gameCheckService, IConfigService configService, IEventAggregator eventAggregator, IPageDialogService pageDialogService) : base(configService, eventAggregator)
        {
            _gameCheckService = gameCheckService;
            _configService = configService;
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;

            PageTitle = _configService.Config.GameCheckData.HistoryPageTitle;
            // ToUpper makes the match case-insensitive, so "history" or "History" also sets
            // ReturnHome; the setting must be non-null for this call.
            ReturnHome = _configService.Config.GameCheckData.SentGameCheckRedirect.ToUpper() == "HISTORY";

            // Waits on the license task, and a null result becomes an empty list so the loop below
            // and later index lookups still work.
            LocalLicenses = _licenseService.GetExistingLicenses().Result ?? new List<StoredLicense>();
            CustomerList = new ObservableCollection<string>();
            // "All" at index 0 shifts every license down by one in the picker, which
            // SelectedCustomerIndex undoes with index - 1.
            CustomerList.Add("All");
            foreach (var license in LocalLicenses)
            {
                CustomerList.Add(license.NameWithId);
            }

            ToggleAccount = _configService.Config.FilterGameCheckHistory;

            RefreshCommand = new DelegateCommand(OnRefreshCommand);
        }

        public int CustomerId
        {
            get => _customerId;
            // Set only from the picker selection or the customerId navigation parameter; setting
            // it does not reload the list by itself.
            private set
            {
                if (_customerId == value) return;
                _customerId = value;
                OnPropertyChanged(nameof(CustomerId));
            }
        }

        public ObservableCollection<GameCheckRecord> GameCheckList
        {
            get => _gameCheckList;
            private set
            {
                if (Equals(_gameCheckList, value)) return;
                _gameCheckList = value;
                OnPropertyChanged(nameof(GameCheckList));
            }
        }

        public DelegateCommand RefreshCommand
        {
            get => _refreshCommand;
            set
            {
                if (Equals(_refreshCommand, value)) return;
                _refreshCommand = value;
                OnPropertyChanged(nameof(RefreshCommand));
            }
        }

        public ObservableCollection<string> CustomerList
        {
            get => _customerList;
            set
            {
                if (Equals(_customerList, value)) return;
                _customerList = value;
                OnPropertyChanged(nameof(CustomerList));
            }
        }

        public bool ReturnHome
        {
            get => _returnHome;
            set
            {
                if (_returnHome == value) return;
                _returnHome = value;
                OnPropertyChanged(nameof(ReturnHome));
            }
        }

        public int SelectedCustomerIndex
        {
            get => _selectedCustomerIndex;
            set
            {
                if (_selectedCustomerIndex != value)
                {
                    _selectedCustomerIndex = value;
                    OnPropertyChanged(nameof(SelectedCustomerIndex));

                    StoredLicense l = null;
                    // Index 0 ("All") clears the filter, and index n picks LocalLicenses[n - 1],
                    // so index 2 selects the second license; that license's customerId text must
                    // parse as an int, or int.Parse throws out of this setter.
                    if (_selectedCustomerIndex > 0)
                    {
                        l = LocalLicenses[_selectedCustomerIndex - 1];
                        CustomerId = int.Parse(l.customerId);
                    }
                    else
                    {
                        CustomerId = 0;
                    }

                    // Reloads on every change, including a switch back to "All"; RefreshList is
                    // async void, so the setter returns before the list is replaced.
                    RefreshList();
                }
            }
        }

        public List<StoredLicense> LocalLicenses
        {
            get => _localLicenses;
            set
            {
                if (Equals(_localLicenses, value)) return;
                _localLicenses = value;
                OnPropertyChanged(nameof(LocalLicenses));
            }
        }

        public bool ToggleAccount
        {
            get => _toggleAccount;
            set
            {
                if (_toggleAccount == value)
                    return;

                _toggleAccount = value;

                OnPropertyChanged(nameof(ToggleAccount));
            }
        }

        GameCheckRecord _selectedItem;
        public GameCheckRecord SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (Equals(_selectedItem, value))
                    return;

                _selectedItem = value;


                OnPropertyChanged(nameof(SelectedItem));

                if (_selectedItem != null)
                {
                    // Re-entering the setter with null raises a second change that clears the
                    // highlighted row, so the same record can be tapped again; the nested call
                    // ends there because _selectedItem is then null.
                    SelectedItem = null; //Ensure that we reset the selection.
                }
            }
        }

        async void OnRefreshCommand()
        {
            // Without a connection nothing is processed and the user only sees the alert.
            if (CrossConnectivity.Current.IsConnected)
            {

                try
                {
                    // Runs the work on a worker thread; any exception from ProcessUnsent ends the
                    // command with no message.
                    await Task.Run(() =>
                    {
                        ProcessUnsent();
                    });
                }
                catch
                {
                }
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync("No Internet Service", "You must have internet service in order to send harvest reports", "OK");
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatedTo(parameters);

                // Unlike the refresh command, this step has no connectivity check, so offline game
                // checks are processed on every arrival at the page.
                await Task.Run(() =>
                {
                    ProcessUnsent();
                });
            }
            catch
            {
            }
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);

                // Navigating-to runs before navigated-to, so a customerId passed here filters the
                // first list load; the picker index is left as it was.
                if (parameters != null && parameters.ContainsKey("customerId"))
                {
                    CustomerId = Convert.ToInt32(parameters["customerId"]);
                }
                // Only the presence of the key matters; its value is not read.
                if (parameters != null && parameters.ContainsKey("goback"))
                {
                    ReturnHome = true;
                }
            }
            catch
            {
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            // TabBarData needs at least one entry, and the event is published before the base
            // handling runs.
            if (ReturnHome)
            {
                _eventAggregator.GetEvent<TabBarButtonEvent>().Publish(_configService.Config.TabBarData[0]);
            }
            base.OnNavigatedFrom(parameters);
        }

        private async void RefreshList()
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Refreshing...");
                // The refresh is awaited before Records is read, so the list below is built from
                // the refreshed records.
                await _gameCheckService.Refresh();


                //Enable filtering via CustomerId

                if (CustomerId > 0)
                {
                    // With SortByHarvestDate false the newest CreateDate comes first; otherwise
                    // records are ordered by SentDate, newest first.
                    if (_configService.Config.GameCheckData.SortByHarvestDate == false)
                    {
                        // The customer filter reads x.Data.CustomerId, so each record needs a
                        // non-null Data here.
                        GameCheckList = new ObservableCollection<GameCheckRecord>(_gameCheckService.Records.Where(x => x.Data.CustomerId == CustomerId).OrderByDescending(y => y.CreateDate));
                    }
                    else
                    {
                        GameCheckList = new ObservableCollection<GameCheckRecord>(_gameCheckService.Records.Where(x => x.Data.CustomerId == CustomerId).OrderByDescending(y => y.SentDate));
                    }

                }
                else
                {

                    // Same ordering rule as the filtered branch, applied to all records.
                    if (_configService.Config.GameCheckData.SortByHarvestDate == false)
                    {
                        GameCheckList = new ObservableCollection<GameCheckRecord>(_gameCheckService.Records.OrderByDescending(y => y.CreateDate));
                    }
                    else
                    {
                        GameCheckList = new ObservableCollection<GameCheckRecord>(_gameCheckService.Records.OrderByDescending(y => y.SentDate));
                    }

                }

                // The loading indicator is hidden on both success and failure; on failure
                // GameCheckList keeps its previous contents.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Processes offline game checks synchronously, then starts RefreshList without awaiting
        /// it, so a caller's Task.Run can finish before the reload does.
        /// </summary>
        private void ProcessUnsent()
        {
            _gameCheckService.ProcessOfflineGameChecks();
            RefreshList();
        }
    }
}
