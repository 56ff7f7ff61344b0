/*
 * Downloads a customer's license when the page is opened, stores it, can also sync that customer's
 * permits, and then lets the user save a label for the stored license. OnNavigatingTo reads the
 * SyncPermits and background settings from config, and OnNavigatedTo then uses them when a
 * "customer" navigation parameter is present. The download step puts its result in _storedLicense
 * and shows the label fields. UpdateCommand later writes the label onto that same object, returns
 * to the previous page and may mark it as primary user or enrol biometrics. Saving a label
 * therefore depends on the download step having stored a license first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Plugin.Settings;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraLicenseAddPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Source tag passed to every Track call this view model makes.
        /// </summary>
        string LOG_SOURCE = "LIC_ADD";
        private string _pageBackgroundImage;
        
        // Navigation Service
        INavigationService _navigationService;
        IPageDialogService _dialogService;

        // Services
        IBiometricsService _biometricsService;
        ILicenseService _licenseService;
        IPermitService _permitService;
        ILogService _logService;

        //Models
        StoredLicense _storedLicense;

        #region Properties
        public string PageBackgroundImage
        {
            get => _pageBackgroundImage;
            private set
            {
                if (string.Equals(_pageBackgroundImage, value)) return;

                _pageBackgroundImage = value;
                OnPropertyChanged(nameof(PageBackgroundImage));
            }
        }

        Color _pageBackgroundFilter;
        public Color PageBackgroundFilter
        {
            get => _pageBackgroundFilter;
            set
            {
                if (_pageBackgroundFilter == value)
                    return;
                _pageBackgroundFilter = value;
                OnPropertyChanged(nameof(PageBackgroundFilter));
            }
        }

        DelegateCommand _searchCommand;
        public DelegateCommand SearchCommand
        {
            get => _searchCommand;
            set
            {
                if (Equals(_searchCommand, value)) return;

                _searchCommand = value;
                OnPropertyChanged(nameof(SearchCommand));
            }
        }

        DelegateCommand _noIdCommand;
        public DelegateCommand NoIdCommand
        {
            get => _noIdCommand;
            set
            {
                if (Equals(_noIdCommand, value)) return;

                _noIdCommand = value;
                OnPropertyChanged(nameof(NoIdCommand));
            }
        }

        DelegateCommand _updateCommand;
        public DelegateCommand UpdateCommand
        {
            get => _updateCommand;
            set
            {
                if (Equals(_updateCommand, value)) return;

                _updateCommand = value;
                OnPropertyChanged(nameof(UpdateCommand));
            }
        }

        #endregion

        public SyteTraLicenseAddPageViewModel(ILicenseService licenseService, IBiometricsService biometricsService, IPermitService permitService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            _licenseService = licenseService;
            _biometricsService = biometricsService;
            _permitService = permitService;
            _logService = logService;
            _navigationService = navigationService;
            _dialogService = dialogService;

            // Joins the app name, ".Resources." and the app-level resource value into one path, so
            // a missing "MyLicensesPageBackgroundImage" key fails here in the constructor.
            PageBackgroundImage = $"{CoreApp.AppName}.Resources.{((Application)CoreApp.App).Resources["MyLicensesPageBackgroundImage"]}";

            _logService.Track(LOG_SOURCE, "License Add Page");

            PageTitle = "Add License";

            // Only UpdateCommand is created here; SearchCommand and NoIdCommand stay null unless
            // set through their public setters.
            UpdateCommand = new DelegateCommand(OnUpdateCommand);
        }

        /// <summary>
        /// Runs as async void from the command, so any exception from the label update, such as a
        /// null _storedLicense, is caught here and shown as an untitled alert instead of escaping
        /// the command.
        /// </summary>
        async void OnUpdateCommand()
        {
            try
            {
                await UpdateLicenseLabel();
            }
            catch (Exception ex)
            {
				await _dialogService.DisplayAlertAsync("", ex.Message, "OK");
            }
        }

        bool _syncPermits;
        public bool SyncPermits
        {
            get => _syncPermits;
            private set
            {
                if (_syncPermits == value) return;
                _syncPermits = value;
                OnPropertyChanged(nameof(SyncPermits));
            }
        }

        /// <summary>
        /// Returns a new random GUID string on each call; the argument does not affect the result.
        /// </summary>
        public string GenerateNewBiometricsToken(string cid)
        {
            var token = Guid.NewGuid().ToString();
            return token;
        }


        async Task UpdateLicenseLabel()
        {
            // An empty or null label stops the whole flow: nothing is saved, no navigation
            // happens, and only the "Required" alert is shown.
            if (!string.IsNullOrEmpty(LabelInput))
            {
                // _storedLicense is set only by StoreLicense, so the download in OnNavigatedTo
                // must have succeeded before this point.
                _storedLicense.licenseLabel = LabelInput;
                await _licenseService.UpdateLicense(_storedLicense);

                // The app navigates back before the refresh event is published, so the
                // primary-user and biometrics prompts below appear after the user has already left
                // this page.
                await _navigationService.GoBackAsync();
                _eventAggregator.GetEvent<RefreshLicensesEvent>().Publish();

                var licenses = await _licenseService.GetExistingLicenses();
                // Short-circuit evaluation means the prompt appears only when more than one
                // license exists. With exactly one license, no dialog is shown and the primary
                // user is left unchanged.
                if(licenses.Count > 1 && await _dialogService.DisplayAlertAsync("Update primary user", $"Do you want to make {_storedLicense.Name} as the primary user?", "Yes", "No"))
                {
                    await _licenseService.UpdatePrimaryUser(_storedLicense);
                    // Subscribers listen for the "PrimaryUserUpdated" message with this view model
                    // type as the sender.
                    Xamarin.Forms.MessagingCenter.Send<SyteTraLicenseAddPageViewModel>(this, "PrimaryUserUpdated");
                }

                // Biometrics enrolment is skipped entirely when the config disables it or the
                // device reports no biometrics. In both cases no settings are written.
                if (_configService.Config.UseBiometrics)
                {
                    var biometricsService = Xamarin.Forms.DependencyService.Get<IBiometricAuthenticateService>();

                    if (await biometricsService.isBiometricsAvailableAsync())
                    {
                        var response = await _dialogService.DisplayAlertAsync("Biometrics Acceptance", "Would you like to store biometrics info", "Yes", "No");

                        if (response)
                        {
                            // The per-customer flag is written as soon as the user agrees, before
                            // the biometric check runs. A failed check leaves it true while
                            // "IsBiometricsEnabled" stays unchanged.
                            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(_storedLicense.customerId, true);

                            //User has accepted biometrics

                            if (await biometricsService.DoBiometricsAsync())
                            {
                                var token = GenerateNewBiometricsToken(_storedLicense.customerId);
                                // The new token is stored twice: on its own under "DeviceId", and
                                // inside the JSON model under "BiometricToken".
                                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("DeviceId", token);

                                var biometricModel = new BiometricsModel
                                {
                                    DeviceId = token,
                                    CustomerID = _storedLicense.customerId
                                };

                                // The model is serialized as indented JSON and kept in settings,
                                // so the device and customer pairing is still stored after the app
                                // restarts.
                                var data = JsonConvert.SerializeObject(biometricModel, Formatting.Indented);
                                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("BiometricToken", data.ToString());

                                var stringFiltered =  Plugin.Settings.CrossSettings.Current.GetValueOrDefault("BiometricToken", "");
                                var tokenObject = JsonConvert.DeserializeObject<BiometricsModel>(stringFiltered);
                                // The biometrics service gets the in-memory model, not the value
                                // read back from settings.
                                _biometricsService.SetUserToken(biometricModel);

                                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
                                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(_storedLicense.customerId, true);
                            }
                        }
                        else
                        {
                            // Declining the prompt turns biometrics off both globally and for this
                            // customer.
                            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
                            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(_storedLicense.customerId, false);
                        }
                    }
                }
            }
            else
            {
                await _dialogService.DisplayAlertAsync("Required", "Please enter a label for this license", "Ok");
            }
        }

        async Task<CustomerLicense> GetLicense(CustomerInfo customer)
        {
            // Returns whatever the license service returns, including null when no license is
            // found. The caller handles that case.
            var licenseObject =  await _licenseService.GetCustomerLicense(customer);
            return licenseObject;

        }

        async Task StoreLicense(CustomerLicense licenseObject)
        {
            var licenseData = await _licenseService.StoreLicense(licenseObject);
            // This is the only place _storedLicense is set. UpdateLicenseLabel needs it to be
            // non-null.
            _storedLicense = licenseData;
        }

        private async Task HandleErrors(string title, string errorString)
        {
            await _dialogService.DisplayAlertAsync(title, errorString, "OK");
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            // Prism calls this before OnNavigatedTo, so SyncPermits is already set from config
            // when the lookup logic reads it.
            base.OnNavigatingTo(parameters);

            SyncPermits = _configService.Config.LicensingConfig.SyncPermits;

            var backgoundAlpha = _configService.Config.LicensingConfig.BackgroundFilter;
            // A blank BackgroundFilter leaves the filter at its current value. Any other value
            // must parse as a hex color, or FromHex throws here.
            if (!string.IsNullOrWhiteSpace(backgoundAlpha))
                PageBackgroundFilter = Color.FromHex(backgoundAlpha);
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {

                // With no "customer" parameter, nothing is downloaded and the label fields are
                // hidden.
                if(parameters.ContainsKey("customer"))
                {
                    var customer = (CustomerInfo)parameters["customer"];
                    var registered = false;

                    if(parameters.ContainsKey("registered"))
                    {
                        // "registered" is optional and defaults to false. When present, it must be
                        // a bool, or the cast throws and the outer catch shows the message.
                        registered = (bool)parameters["registered"];
                    }

                    var isDuplicateCustomer = await IsDuplicateCustomer(customer);

                    // A duplicate is rejected only when permit sync is off. When SyncPermits is
                    // true, a duplicate skips the license download but still runs the permit sync
                    // below.
                    if (isDuplicateCustomer && !SyncPermits)
                    {
                        await HandleErrors("Duplicate License", "It appears that you have already downloaded this license.\n\nIf you wish to refresh it, open tap on the license from the list and tap Sync button.");
                        await _navigationService.GoBackAsync();
                    }
                    else
                    {
                        // The lambda is queued to the UI thread, and this method returns before it
                        // runs. The outer try block cannot see its exceptions, which is why the
                        // lambda has its own catch.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // When true, the license was found without an error code and gets
                            // stored. When false and SyncPermits is on, the flow goes on to
                            // permits only and then navigates back.
                            bool proceedWithPermitPurchase = true;
                            try
                            {
                                if (!isDuplicateCustomer)
                                {
                                    UserDialogs.Instance.ShowLoading("Downloading License...", MaskType.Black);
                                    var licenseObject = await GetLicense(customer);

                                    if (licenseObject == null)
                                    {
                                        UserDialogs.Instance.HideLoading();

                                        await HandleErrors("License Lookup Error", "We were unable to find a valid license.");

                                        // Without permit sync, a missing license ends the flow
                                        // with a back navigation. With sync on, the flow continues
                                        // so permits can still be found.
                                        if (!SyncPermits)
                                        {
                                            await _navigationService.GoBackAsync();
                                            return;
                                        }

                                        proceedWithPermitPurchase = false;
                                    }

                                    // The null-conditional operator keeps a null license from
                                    // throwing here when SyncPermits let the flow continue. An
                                    // error code is shown using the service's own message, or an
                                    // empty string if it has none.
                                    if (!string.IsNullOrEmpty(licenseObject?.errorCode))
                                    {
                                        UserDialogs.Instance.HideLoading();
                                        await HandleErrors("", licenseObject.errorMessage ?? "");
                                        if (!SyncPermits)
                                        {
                                            await _navigationService.GoBackAsync();
                                            return;
                                        }

                                        proceedWithPermitPurchase = false;
                                    }


                                    // This block is reached only when the license is non-null and
                                    // has no error code, so licenseObject can be used here without
                                    // a null check.
                                    if (proceedWithPermitPurchase)
                                    {
                                        licenseObject.ReminderRegistered = registered;
                                        await StoreLicense(licenseObject);

                                        await _licenseService.RefreshHarvestTags();

                                        // Fills the label with the license's name as a default and
                                        // reveals the label fields, so the user can save the label
                                        // at once.
                                        LabelInput = licenseObject.Name;

                                        ShowLabelFields = true;
                                    }

                                    UserDialogs.Instance.HideLoading();

                                    if (proceedWithPermitPurchase)
                                    {
                                        if (licenseObject.HasHardCard && _configService.Config.ShowHardCard)
                                        {
                                            var count = await _licenseService.GetHardCardStatus(licenseObject.Id.ToString(), _configService.Config.AuthString);

                                            // Only a count below 1 triggers the notice. A count of
                                            // 1 or more shows nothing.
                                            if (count < 1)
                                            {
                                                await HandleErrors("HardCard", "We are still in the process of processing your hard card");
                                            }
                                        }
                                    }
                                }

                                if (SyncPermits)
                                {
                                    var customerPermit = false;
                                    UserDialogs.Instance.ShowLoading("Downloading Permits...", MaskType.Black);
                                    // The refresh event is published after the download, and the
                                    // check for a matching customer reads the service's Permits
                                    // collection, not permitObject.
                                    var permitObject = await _permitService.GetCustomerPermits(customer);

                                    _eventAggregator.GetEvent<RefreshPermitsEvent>().Publish();

                                    customerPermit = _permitService.Permits.Any(x => x.CustomerId == customer.CustomerId);

                                    UserDialogs.Instance.HideLoading();

                                    // The prohibited-permits notice is shown even when the license
                                    // step succeeded.
                                    if (permitObject != null && permitObject.HasProhibitedPermits)
                                    {
                                        await HandleErrors("Notice", "Some of your permits do not qualify to be saved on your mobile device.");
                                    }

                                    // These messages appear only when the license step failed.
                                    // They report whether permits alone were found for this
                                    // customer.
                                    if (!proceedWithPermitPurchase)
                                    {
                                        if (customerPermit)
                                        {
                                            await HandleErrors("Permits Found", "We were able to locate and sync your limited entry information");
                                        }
                                        else
                                        {
                                            await HandleErrors("License/Permit Lookup Error", "We were unable to find a valid license or any valid permits.");
                                        }
                                    }

                                    // Equivalent to "duplicate, or license lookup failed". For
                                    // example, if the customer is not a duplicate and
                                    // proceedWithPermitPurchase is false, the flow navigates back.
                                    // If the customer is not a duplicate and the license was
                                    // stored, the page stays open for labeling.
                                    if (isDuplicateCustomer || !isDuplicateCustomer && !proceedWithPermitPurchase)
                                    {
                                        await _navigationService.GoBackAsync();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure inside the queued work hides the spinner, shows the
                                // exception message and leaves the page. Hiding the spinner first
                                // stops it from covering the alert.
                                UserDialogs.Instance.HideLoading();

                                await HandleErrors("License Lookup Error", $"We were unable to find a valid license due to the following error:\n\n{ex.Message}");

                                await _navigationService.GoBackAsync();
                            }
                        });
                    }
                }
                else
                {
                    ShowLabelFields = false;
                }

            }
            catch (Exception ex)
            {
                // Errors raised before the lambda is queued, such as the duplicate check or the
                // parameter casts, end up here. Without this catch they would escape the async
                // void method.
                await _dialogService.DisplayAlertAsync("", ex.Message, "OK");
            }
            
        }

        bool _showLabelFields;

        public bool ShowLabelFields
        {
            get => _showLabelFields;
            set
            {
                if (_showLabelFields == value) return;
                _showLabelFields = value;

                OnPropertyChanged(nameof(ShowLabelFields));
            }
        }

        string _labelInput;
        public string LabelInput
        {
            get => _labelInput;
            set
            {
                if (string.Equals(_labelInput, value)) return;

                _labelInput = value;
                OnPropertyChanged(nameof(LabelInput));
            }
        }

        async Task<bool> IsDuplicateCustomer(CustomerInfo customer)
        {
            // A null or empty list of existing licenses counts as no duplicate.
            var licenseObject = await _licenseService.GetExistingLicensesMini();

            if (licenseObject == null || licenseObject.Count == 0)
            {
                return false;
            }
            else
            {
                // A match needs both the same customer ID and the same IsIndividual value. The
                // incoming ID is converted to a string to compare with the stored one, so the same
                // ID with a different IsIndividual is not a duplicate.
                var existingLicense = licenseObject.FirstOrDefault(x => x.CustomerId == customer.CustomerId.ToString()
                                                                  && x.IsIndividual == customer.IsIndividual);

                if (existingLicense != null)
                    return true;
                else
                    return false;
            }
        }
    }
}
