/*
 * Shows one customer's details after navigation. OnNavigatedTo reads a "CustomerID" parameter and
 * passes it to SetupPageWith. SetupPageWith looks the customer up through the realm service,
 * formats the name, birth date and license text into bindable properties, and records the scan in
 * history. When the device is online it then calls CheckRevocationsFor, which reads the Customer
 * property stored by SetupPageWith rather than its own argument, so the lookup must run first.
 * Every public setter raises a change notification only when the value really differs, so bound
 * views refresh once per actual change.
 */
using System;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Realm;
using SyteTra.Logging.Interfaces;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Navigation;
using Plugin.Connectivity;

namespace SyteTra.Core.ViewModels
{
   public class SyteTraDetailResultsPageViewModel : ViewModelBase
    {
        private INavigationService _navigationService;
        private ILogService _logService;
        private IRealmServices _realmService;

        /// <summary>
        /// Ordinal comparison, so "a1" and "A1" count as different values and trigger a
        /// notification.
        /// </summary>
        public string CustomerID
        {
            get => customerid;
            set
            {
                if (string.Equals(customerid, value, StringComparison.Ordinal))
                    return;

                customerid = value;
                OnPropertyChanged();
            }
        }

        public string CustomerName
        {
            get => customerName;
            set
            {
                if (string.Equals(customerName, value, StringComparison.Ordinal))
                    return;

                customerName = value;
                OnPropertyChanged();
            }
        }

        public string DoB
        {
            get => dob;
            set
            {
                if (string.Equals(dob, value, StringComparison.Ordinal))
                    return;
                dob = value;
                OnPropertyChanged();
            }
        }

        public string LicenseInformation
        {
            get => licenseInformation;
            set
            {
                if (string.Equals(licenseInformation, value, StringComparison.Ordinal))
                    return;
                licenseInformation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts false and is only ever set to true here, so once a revocation is found it stays
        /// true for the life of this view model.
        /// </summary>
        public bool HasRevocations
        {
            get => hasRevocations;
            set
            {
                if (hasRevocations == value)
                    return;
                hasRevocations = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Kept private but still notifies; it holds the lookup result that CheckRevocationsFor
        /// later reads. The static Equals call handles a null on either side.
        /// </summary>
        private Customer Customer
        {
            get => customer;
            set
            {
              if (Equals(customer, value))
                return;
              customer = value;
              OnPropertyChanged();
            }
        }
        private string customerid;
        private string customerName;
        private string dob;
        private string licenseInformation;
        private bool hasRevocations;
        private Customer customer;
        /// <summary>
        /// The config service and event aggregator go to the base class; the remaining services are
        /// kept for the lookups, history and navigation below.
        /// </summary>
        public SyteTraDetailResultsPageViewModel(IConfigService configService, IEventAggregator eventAggregator, INavigationService navigationService, ILogService logService, IRealmServices realmServices) : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _logService = logService;
            _realmService = realmServices;
         
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Without the key nothing loads and no loading dialog is shown, so every bound field
            // stays at its default.
            if (parameters.ContainsKey("CustomerID"))
            {
                // The cast requires a string; the search page sends customer.Id.ToString() under
                // this key.
                CustomerID = (string)parameters["CustomerID"];
                SetupPageWith(CustomerID);
            }
        }
        /// <summary>
        /// The loading dialog is hidden after the block whether or not an ID was given. For a
        /// customer named "ann" with no last name, CustomerName becomes "ANN " (trailing space).
        /// With no match it becomes "NOT FOUND ", because the fallback text is uppercased too.
        /// </summary>
        public async void SetupPageWith(string CustomerID)
        {
            UserDialogs.Instance.ShowLoading("Loading Info...");
            
            {
                if (CustomerID != null)
                {
                    Customer = _realmService.SearchById(CustomerID);
                    var fName = Customer?.FirstName ?? "Not found";
                    var lName = Customer?.LastName ?? "";
                    CustomerName = $"{fName.ToUpper()} {lName.ToUpper()}";
                    // With no customer, the ?. chain yields null and "Not found" is used.
                    // Otherwise the date is month-first, e.g. 03/07/1990.
                    DoB = Customer?.BirthDate.ToString("MM/dd/yyyy") ?? "Not found";
                    if (Customer?.Licenses != null)
                    {
                        foreach (var license in Customer.Licenses)
                        {
                            // Each license appends its own block ending in a blank line, so two
                            // licenses give two stacked blocks in one string.
                            LicenseInformation +=
                                $"License: {license.Description} \nStart date: {license.StartDate:MM/dd/yyyy} \nExpires: {license.ExpireDate:MM/dd/yyyy}\n\n";
                        }
                    }
                    else
                    {
                        // Reached when the customer or its Licenses is null. An empty collection
                        // skips both branches and leaves the text unchanged.
                        LicenseInformation = "No Licenses Found";
                    }

                    // Runs before the connectivity check, so a scan is recorded even when offline.
                    SaveScanToHistoryWith(CustomerID);
                    // Offline, no revocation lookup happens and HasRevocations keeps its current
                    // value.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        CheckRevocationsFor(CustomerID);
                    }
                }
                UserDialogs.Instance.HideLoading();    
            }
        }

        public async void CheckRevocationsFor(string CustomerID)
        {
            {
                CustomerRevocation revocationResult = null;
                // The license service is resolved from the app container on each call instead of
                // being injected.
                var licenseService = CoreApp.Container.Resolve<ILicenseService>();
                try
                {
                    // The ID comes from Customer.Id, not the CustomerID argument. Any exception
                    // thrown here leaves revocationResult null.
                    revocationResult = await
                        licenseService.GetCustomerRevocations(Convert.ToInt32(Customer.Id));
                }
                catch (Exception e)
                {
                   
                }

                // Both a null result and a result without revocations leave HasRevocations
                // untouched.
                if (revocationResult != null && revocationResult.HasRevocations)
                {
                    HasRevocations = true;
                }
            }
        }

        public void SaveScanToHistoryWith(string CustomerID)
        {
            try
            {
               // Convert.ToInt32 throws on a non-numeric ID such as "A12", which is caught, so no
               // history entry is added for it.
               var scanType = new ScannedCustomer();
               scanType.CustomerId = Convert.ToInt32(CustomerID);
               // Reads the CustomerName property, so this must run after SetupPageWith has
               // formatted it; a null name is stored as "".
               scanType.CustomerName = CustomerName ?? "";
               // Local time, with the device's current UTC offset attached.
               scanType.ScanDate = new DateTimeOffset(DateTime.Now);
               _realmService.AddHistoryObject(scanType);
            }
            catch (Exception e)
            {
               
            }
        }


    }

}
