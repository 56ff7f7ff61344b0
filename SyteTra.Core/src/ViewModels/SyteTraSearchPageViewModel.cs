/*
 * Drives a manual customer search page. The constructor logs a tracking entry, sets the title,
 * applies an optional background color from config and wires SearchRealm to BeginSearch.
 * BeginSearch turns the CID text into an int and queries the realm service with it and the name
 * and DOB fields. It then sets SearchResults, ShowResults and HasResults for the view. Choosing a
 * row sets SelectedItem, which calls ShowDetailResults. That method clears the selection and
 * navigates to the detail page, passing the customer's Id as a string under "CustomerID".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models.Realm;
using SyteTra.Logging.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraSearchPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private ILogService _logService;
        private IRealmServices _realmService;
        /// <summary>
        /// Source tag passed to the log service's Track call.
        /// </summary>
        private string LOG_SOURCE = "RealmSearchPage";

        public string FirstName
        {
            get => firstName;
            set
            {
                if (string.Equals(firstName, value, StringComparison.Ordinal))
                    return;

                firstName = value;
                OnPropertyChanged();
            }
        }

        public string LastName
        {
            get => lastName;
            set
            {
                if (string.Equals(lastName, value, StringComparison.Ordinal))
                    return;

                lastName = value;
                OnPropertyChanged();
            }
        }

        
        /// <summary>
        /// Raw text from the view; it is converted to an int only when a search runs.
        /// </summary>
        public string CID
        {
            get => cid;
            set
            {
                if (string.Equals(cid, value, StringComparison.Ordinal))
                    return;
                cid = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// DateTime.Equals compares ticks. Until the view sets a value, this holds
        /// DateTime.MinValue, which is still passed to the search.
        /// </summary>
        public DateTime DOBSelected
        {
            get => dateTimeSelected;
            set
            {
                if (DateTime.Equals(dateTimeSelected, value))
                    return;
                dateTimeSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Equals on a List compares references, so any new list instance raises a notification
        /// even when its contents match the old one.
        /// </summary>
        public List<Customer> SearchResults
        {
            get => searchResults;
            set
            {
                if (Equals(searchResults, value))
                    return;
                searchResults = value;
                OnPropertyChanged();
            }
        }

        public bool HasResults
        {
            get => hasResults;
            set
            {
                if (hasResults == value)
                    return;
                hasResults = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to true on the first search and not reset here. HasResults separately tells whether
        /// the latest search found anything.
        /// </summary>
        public bool ShowResults
        {
            get => showResults;
            set
            {
                if (showResults == value)
                    return;
                showResults = value;
                OnPropertyChanged();
            }
        }

        public bool ShowDetailResultsView
        {
            get => showDetailResultsView;
            set
            {
                if (showDetailResultsView == value)
                    return;
                showDetailResultsView = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SearchRealm
        {
            get => searchRealm;
            set
            {
                if (Equals(searchRealm, value))
                    return;
                searchRealm = value;
                OnPropertyChanged();
            }
       }
       /// <summary>
       /// Keeps the default Color unless config supplies a non-blank hex string.
       /// </summary>
       public Color PageBackgroundFilter
       {
          get => pageBackgroundColor;
          set
          {
             if (pageBackgroundColor == value)
                return;
             pageBackgroundColor = value;
             OnPropertyChanged();
          }
       }
       /// <summary>
       /// Selecting a row calls ShowDetailResults, which sets this back to null. That nested set
       /// notifies and returns at the null check, and the outer call then navigates. Clearing the
       /// selection lets the same row be chosen again, because otherwise the Equals check would
       /// ignore it.
       /// </summary>
       public Customer SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                OnPropertyChanged();
                if (_selectedItem == null)
                {
                    return;
                }

                ShowDetailResults(_selectedItem);

            }
        }

        private string firstName;
        private string lastName;
        private string cid;
        private DateTime dateTimeSelected;
        private List<Customer> searchResults;
        private bool hasResults;
        private bool showResults;
        private bool showDetailResultsView;
        private DelegateCommand searchRealm;
       private Color pageBackgroundColor;
        private Customer _selectedItem;

        public SyteTraSearchPageViewModel(IConfigService configService, IEventAggregator eventAggregator, INavigationService navigationService, ILogService logService, IRealmServices realmService) : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _logService = logService;
            _realmService = realmService;
            _logService.Track(LOG_SOURCE, "Manual Realm Search Page");

            PageTitle = "Search Page";
            // A hex string such as "#FF0000" becomes red via Color.FromHex. A blank or whitespace
            // value skips the assignment.
            var pageBackground = configService.Config.LicensingConfig.BackgroundFilter;
            if(!string.IsNullOrWhiteSpace(pageBackground))
            {
               PageBackgroundFilter = Color.FromHex(pageBackground);
            }
            // No can-execute predicate is given, so the command is always enabled.
            SearchRealm = new DelegateCommand(BeginSearch);
        }

        public void BeginSearch()
        {
            // The whole search runs synchronously, so the dialog is shown and hidden within this
            // one call.
            UserDialogs.Instance.ShowLoading("Searching...");
            ShowResults = true;
            int customerIDWithInt = 0;
            try
            {
                // On failure TryParse sets the out value to 0, so "abc" or an empty field searches
                // with 0, while "42" searches with 42.
                Int32.TryParse(CID, out customerIDWithInt);
            }
            catch (Exception e)
            {
            }
            SearchResults = _realmService.SearchForCustomer(customerIDWithInt, FirstName, LastName, DOBSelected);
            // True when the returned list holds at least one customer.
            HasResults = SearchResults.Any();
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// A null customer only clears the selection and does not navigate.
        /// </summary>
        public async void ShowDetailResults(Customer customer)
        {
            SelectedItem = null;
            if (customer != null)
            {
                // The "CustomerID" key and its string form must match what
                // SyteTraDetailResultsPageViewModel.OnNavigatedTo reads.
                var parameters = new NavigationParameters { { "CustomerID", customer.Id.ToString() } };
                // The route name must match the registered detail page. Awaiting keeps this method
                // running until navigation completes.
                await _navigationService.NavigateAsync("SyteTraDetailResultsPage", parameters);
            }
        }
    }
}
