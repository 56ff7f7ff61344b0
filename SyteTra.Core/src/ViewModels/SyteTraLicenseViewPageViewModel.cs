/*
 * Backs the license viewing page. On construction it loads the stored current license from
 * currentLicense.json and immediately runs a sync. When the native view is on, the sync builds a
 * license list filtered to recent expirations, customer demographics, waterfowl blinds and a QR
 * code. When it is off, the sync fetches the license image and renders it as HTML instead. Online
 * results are cached per customer as JSON files through IFileService, and
 * CheckAndActForConnectivity reads those caches back when the device is offline. An options action
 * sheet routes to the delete, rename, QR, primary-user, permit-sync and default-hard-card flows,
 * all of which read CurrentLicense.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;
using System.Threading.Tasks;
using Realms;
using System.Linq;
using SyteTra.Core.Models;
using Xamarin;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Plugin.Connectivity;
using Plugin.Settings;
using SyteTra.Core.Views;
using Acr.UserDialogs;



namespace SyteTra.Core.ViewModels
{
    public class SyteTraLicenseViewPageViewModel : ViewModelBase
    {  
        /// <summary>
        /// Source tag passed to the log service's Track call in the constructor.
        /// </summary>
        protected const string LOG_SOURCE = "LIC_VIEW";
        /// <summary>
        /// HTML template for the non-native view. {0} receives base64 PNG data from
        /// CurrentLicense.licenseData and {1} receives the alt text, so the image stretches to the
        /// web view's full width.
        /// </summary>
        private string baseLicenseHtml = "<img src=\"data:image/png;base64,{0}\" style='width:100%' alt='{1}' />";

        private ILicenseService _licenseService;
        private IBiometricsService _biometricsService;
        private IPermitService _permitService;
        ILogService _logService;
        INavigationService _navigationService;
        IPageDialogService _dialogService;
        IConfigService _configService;
        private bool _isChangingName;
        private string _licenseLabel;
        private Config _appConfig;
        /// <summary>
        /// Defaults to true, but the constructor immediately overwrites it with
        /// AppConfig.NativeLicenseView. That value picks which branch OnSyncCommand takes.
        /// </summary>
        private bool _showNativeView = true;
        private StoredLicense _currentLicense;
        /// <summary>
        /// Starts as an empty list so bindings have something to show before the first sync or
        /// cache load replaces it.
        /// </summary>
        private List<LicenseInfo> _allLicenses = new List<LicenseInfo>();
        private List<WaterfowlBlinds> _waterfowlBlinds = new List<WaterfowlBlinds>();
        private ImageSource _qrCode;
        private string _customerName;
        private string _customerDetailsPortrait;
        private string _customerDetailsLandscape;
        private string _customerDOB = "";
        /// <summary>
        /// Initial text matches ShowingLicenses starting as true. UpdateLicenseButton keeps the two
        /// in step after each toggle.
        /// </summary>
        private String _licensesButtonText = "View Waterfowl Blinds";
        private CustomerDemographics _customerDemographics;
        private ZXing.Net.Mobile.Forms.ZXingBarcodeImageView _barcode;
        private String _customerInfo;

     
        /// <summary>
        /// Every bindable property here uses the same guard: an equal value returns early, so
        /// PropertyChanged fires only on a real change. Reference types use object Equals and
        /// strings use ordinal comparison.
        /// </summary>
        public bool IsChangingName
        {
            get { return _isChangingName; }
                set
                {
                    if (_isChangingName == value)
                        return;
                    _isChangingName = value;
                    OnPropertyChanged();
                }
            }

        public string LicenseLabel
        {
            get
            {
                return _licenseLabel;
            }
            set
            {
                if (String.Equals(_licenseLabel, value, StringComparison.Ordinal))
                    return;
                _licenseLabel = value;
                OnPropertyChanged();
            }
        }

        public Config AppConfig { 
            get
            {
                return _appConfig;
            } 
            set
            {
                if (Equals(_appConfig, value))
                    return;
                _appConfig = value;
                OnPropertyChanged();
            } 
        }

        public bool ShowNativeView
        {
            get
            {
                return _showNativeView;
            }
            set
            {
                if (_showNativeView == value)
                    return;
                _showNativeView = value;
                OnPropertyChanged();
            }
        }
        public StoredLicense CurrentLicense
        {
            get
            {
                return _currentLicense;
            }
            set
            {
                if (Equals(_currentLicense, value))
                    return;
                _currentLicense = value;
                OnPropertyChanged();
            }
        }

        public List<LicenseInfo> AllLicenses
        {
            get
            {
                return _allLicenses;
            }
            set
            {
                if (Equals(_allLicenses, value))
                    return;
                _allLicenses = value;
                OnPropertyChanged();
            }
        }

        public List<WaterfowlBlinds> WaterfowlBlinds
        {
            get
            {
                return _waterfowlBlinds;
            }
            set
            {
                if (Equals(_waterfowlBlinds, value))
                    return;
                _waterfowlBlinds = value;
                OnPropertyChanged();
            }
        }

        public ImageSource QRCode
        {
            get
            {
                return _qrCode;
            }
            set
            {
                if (Equals(_qrCode, value))
                    return;
                _qrCode = value;
                OnPropertyChanged();
            }
        }
        public String CustomerName
        {
            get
            {
                return _customerName;
            }
            set
            {
                if (String.Equals(_customerName, value, StringComparison.Ordinal))
                    return;
                _customerName = value;
                OnPropertyChanged();
            }
        }
        public String CustomerDetailsPortrait
        {
            get
            {
                return _customerDetailsPortrait;
            }
            set
            {
                if (String.Equals(_customerDetailsPortrait, value, StringComparison.Ordinal))
                    return;
                _customerDetailsPortrait = value;
                OnPropertyChanged();
            }
        }
        public String CustomerDetailsLandscape
        {
            get
            {
                return _customerDetailsLandscape;
            }
            set
            {
                if (String.Equals(_customerDetailsLandscape, value, StringComparison.Ordinal))
                    return;
                _customerDetailsLandscape = value;
                OnPropertyChanged();
            }
        }
        public String CustomerDOB
        {
            get
            {
                return _customerDOB;
            }
            set
            {
                if (String.Equals(_customerDOB, value, StringComparison.Ordinal))
                    return;
                _customerDOB = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Private, but it still raises PropertyChanged. It is filled from the server in
        /// OnSyncCommand or from the cached file in CheckAndActForConnectivity, and it decides
        /// whether the birth date appears in the customer detail strings.
        /// </summary>
        private CustomerDemographics CustomerDemographics
        {
            get
            {
                return _customerDemographics;
            }
            set
            {
                if (Equals(_customerDemographics, value))
                    return;
                _customerDemographics = value;
                OnPropertyChanged();
            }
        }
        public string LicensesButtonText {
            get { return _licensesButtonText; }
            set {
                if (String.Equals(_licensesButtonText, value, StringComparison.Ordinal))
                    return;
                _licensesButtonText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A ZXing image view built in code rather than a data value. GenerateQRCode replaces it
        /// with a new instance on every sync, and the view picks it up through this property's
        /// change notification.
        /// </summary>
        public ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                if (Equals(_barcode, value))
                    return;
                _barcode = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The setter is private and only GenerateQRCode assigns it. It holds the exact text
        /// encoded into the QR barcode.
        /// </summary>
        public String CustomerInfo
        {
            get
            {
                return _customerInfo;
            }
            private set
            {
                if (String.Equals(_customerInfo, value, StringComparison.Ordinal))
                    return;
                _customerInfo = value;
                OnPropertyChanged();
            }
        }
        #region Commands (Event Handlers)
        private DelegateCommand _syncCommand;
        public DelegateCommand SyncCommand
        {
            get { return _syncCommand; }
            set
            {
                if (Equals(_syncCommand, value))
                    return;
                _syncCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _optionsCommand;
        public DelegateCommand OptionsCommand
        {
            get { return _optionsCommand; }
            set
            {
                if (Equals(_optionsCommand, value))
                    return;
                _optionsCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _saveNameCommand;
        public DelegateCommand SaveNameCommand
        {
            get { return _saveNameCommand; }
            set
            {
                if (Equals(_saveNameCommand, value))
                    return;
                _saveNameCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _showQRCodeCommand;
        public DelegateCommand ShowQRCodeCommand
        {
            get { return _showQRCodeCommand; }
            set
            {
                if (Equals(_showQRCodeCommand, value))
                    return;
                _showQRCodeCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _toggleWaterfowlBlinds;

        public DelegateCommand ToggleWaterfowlBlinds
        {
            get { return _toggleWaterfowlBlinds; }
            set
            {
                if (Equals(_toggleWaterfowlBlinds, value))
                    return;
                _toggleWaterfowlBlinds = value;
                OnPropertyChanged();
            }
        }
        #endregion
        /// <summary>
        /// True means the license list is shown and false means the waterfowl blinds list is shown.
        /// OnToggleWaterfowlBlinds flips it.
        /// </summary>
        private bool _showingLicenses = true;

        public bool ShowingLicenses {
            get { return _showingLicenses; }
            set {
                if (_showingLicenses == value)
                    return;
                _showingLicenses = value;
                OnPropertyChanged();
            }
        }

        #region Commands (Event Handlers)
        /// <summary>
        /// Runs from the constructor, from SyncCommand and whenever the CustomerLicenseSet message
        /// arrives. Because it is async void, callers do not wait for it, and everything it does is
        /// wrapped in one try block.
        /// </summary>
        private async void OnSyncCommand()
        {
            try
            {
                // Native branch: rebuilds the license list, demographics, blinds and QR code. The
                // other branch re-downloads the license image instead.
                if (ShowNativeView)
                {
                    IsBusy = true;

                    //Sync license info
                    if (CheckAndActForConnectivity())
                    {
                        // Both calls use CurrentLicense.customerId, so CurrentLicense must already
                        // be loaded. The constructor does that before its first call here.
                        var response = await _licenseService.GetCustomerLicenseByID(CurrentLicense.customerId);

                        CustomerDemographics = await _licenseService.GetCustomerDemographics(CurrentLicense.customerId);
                        // Blind loading has its own try so a failure there is logged at high level
                        // without stopping the license list and demographics from being processed
                        // below.
                        try
                        { 
                            // The blinds request is made only when the config lists a
                            // GETCUSTOMERWATERFOWLBLINDS URL. If the key is absent from Urls, the
                            // lookup throws and the inner catch logs it.
                            if(_configService.Config.Urls["GETCUSTOMERWATERFOWLBLINDS"] != null)
                            {
                                WaterfowlBlinds = await _licenseService.GetWaterfowlBlinds(CurrentLicense.customerId);
                            }
                            
                            // Whatever WaterfowlBlinds currently holds is written to the cache,
                            // including the initial empty list when no URL is configured. The
                            // offline path later reads this file back.
                            SaveWaterfowlBlinds(WaterfowlBlinds);
                        }
                        catch (Exception ex)
                        {
                            _logService.LogHigh("GETCUSTOMERWATERFOWLBLINDS", ex.Message, ex);

                        }
                        
                        var licenses = response.LicenseImageData;
                        if (response != null)
                        {
                            // Sorting newest expiration first puts the longest-lasting license at
                            // the top. The filter that follows keeps this order.
                            AllLicenses = response.Licenses.OrderByDescending(x => x.ExpirationDate).ToList();
                            // Cutoff is 23:59:59 on the previous day. For example, at 10:00 on day
                            // D the cutoff is D-1 23:59:59, so a license expiring exactly then is
                            // kept (>=). One that expired at D-1 12:00 is dropped unless its
                            // ExpirationDate2 reaches the cutoff.
                            DateTime yesterday = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59).AddDays(-1);
                            // A license survives if either of its two expiration dates is on or
                            // after the cutoff, so a license with a later secondary date is still
                            // listed.
                            AllLicenses = AllLicenses.FindAll(delegate (LicenseInfo license)
                            {
                                
                                var resp = (license.ExpirationDate >= yesterday
                                        || license.ExpirationDate2 >= yesterday);
                                return resp;

                            });

                            // IsExpired is a string flag compared against the current time, not
                            // the cutoff. A license that expired earlier today stays in the list
                            // but is marked "true".
                            foreach (var lic in AllLicenses)
                            {
                                lic.IsExpired = lic.ExpirationDate < DateTime.Now ? "true" : "false";
                            }
                            // The alert appears when every license was filtered out. The response
                            // is still cached afterwards.
                            if (AllLicenses.Count == 0)
                                await _dialogService.DisplayAlertAsync("Error", "No Valid Licenses", "Ok");

                            // The response is saved under its own Id, while GetSavedLicenseData
                            // looks files up by the customer id passed to it.
                            SaveLicenseInfo(response);
                        }
                        else
                            await _dialogService.DisplayAlertAsync("Error", "No Valid Licenses", "Ok");

                        // Demographics are cached even when null. GetSavedDemographics then reads
                        // back whatever was serialized.
                        SaveCustomerDemographics(CustomerDemographics);
                        response = null;
                    }
                    else
                    {
                        CheckAndActForConnectivity();
                    }

			    	//Set UI Properties for license number and print a QR
                    var customerString = _configService.Config.CustomerLabel;
                    // From here on, the UI fields are set on both the online and the offline path,
                    // using whatever demographics are present at this point.
                    CustomerName = CurrentLicense.Name;
                    if (CustomerDemographics != null)
                    {
                        // Short date pattern of the current culture, for example 3/7/1980 under
                        // en-US. CustomerDOB keeps its previous value when demographics are
                        // missing.
                        CustomerDOB = CustomerDemographics.BirthDate.ToString("d");
                        // Portrait puts the date on a second line and landscape joins it with " -
                        // ". For a label "Customer", id 123 and date 3/7/1980 the results are
                        // "Customer: 123\n3/7/1980" and "Customer: 123 - 3/7/1980".
                        CustomerDetailsPortrait = customerString + ": " + CurrentLicense.customerId + "\n" + CustomerDOB;
                        CustomerDetailsLandscape = customerString + ": " + CurrentLicense.customerId + " - " + CustomerDOB;
                    }
                    else
                    {
                        CustomerDetailsPortrait = customerString + ": " + CurrentLicense.customerId;
                        CustomerDetailsLandscape = customerString + ": " + CurrentLicense.customerId + " - " + CustomerDOB;
                    }
                    // Called after the detail strings so the QR code reflects the current license
                    // on every sync, including offline ones.
                    GenerateQRCode();
                    IsBusy = false;
                }
                else
                {
                    IsBusy = true;
                    StoredLicense license = null;
                    license = await _licenseService.SyncLicense(CurrentLicense);
                    // Accepts the synced license if it has image data, or if the config does not
                    // require a license. In the second case LoadLicenseImage shows the "no
                    // license" HTML page instead of an image.
                    if (license != null && (!string.IsNullOrEmpty(license.licenseData) || !_configService.Config.LicensingConfig.IsRequired))
                    {
                        var hardCardStatus = "";
                        // CurrentLicense is replaced before LoadLicenseImage because that method
                        // reads licenseData and Name from it.
                        CurrentLicense = license;
                        LoadLicenseImage();

                        // The hard card status is checked only when the config shows hard cards
                        // and this license has one. A status below 1 appends a "still processing"
                        // note to the completion message.
                        if (_configService.Config.ShowHardCard && CurrentLicense.HasHardCard)
                        {
                            var status = await _licenseService.GetHardCardStatus(license.customerId, _configService.Config.AuthString);
                            if (status < 1)
                                hardCardStatus += ", however we are still processing your hardcard.";
                        }
                        IsBusy = false;

                        // Harvest tags are refreshed and RefreshLicensesEvent is published before
                        // the completion alert, so other listeners update without waiting for the
                        // user to dismiss it.
                        await _licenseService.RefreshHarvestTags();
                        _eventAggregator.GetEvent<RefreshLicensesEvent>().Publish();

                        await _dialogService.DisplayAlertAsync("Sync Complete", "Your license has been synced" + hardCardStatus, "Ok");
                    }
                    else
                    {
                        IsBusy = false;
                        await _dialogService.DisplayAlertAsync("Error", "No Valid Licenses", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the action sheet from four fixed entries plus two optional ones, then dispatches
        /// on the exact text returned. Cancel or a dismissed sheet matches no branch and does
        /// nothing.
        /// </summary>
        async void OnOptionsCommand()
        {
            try
            {
               
                var licenseOptions = new List<String>();
                licenseOptions.Add("Delete");
                licenseOptions.Add("Change License Name");
                licenseOptions.Add("Show QR Code");
                licenseOptions.Add("Make Primary");
               
                // "Sync Permits" is offered only when the licensing config enables permit syncing.
                if (_configService.Config.LicensingConfig.SyncPermits)
                {
                    licenseOptions.Add("Sync Permits");
                }
                // "Set as Default Hard Card" is hidden when this license is already the default,
                // or when hard cards are turned off in the config.
                if (CurrentLicense.HardCardDisplayDefault == false && _configService.Config.ShowHardCard)
                {
                    licenseOptions.Add("Set as Default Hard Card");
                }
                var action = await _dialogService.DisplayActionSheetAsync("Select an Option", "Cancel", null, licenseOptions.ToArray());
               
                if (action == "Change License Name")
                {
                    // Only shows the rename UI. The change is persisted later by SaveNameCommand.
                    IsChangingName = true;
                }
                else if (action == "Delete")
                {
                    await ConfirmDelete();
                }
                else if (action == "Sync Permits")
                {
                    await SyncPermits();
                }
                else if (action == "Show QR Code")
                {
                    ShowQRCode();
                }
                else if (action == "Make Primary"){
                    MakeUserPrimary();
                }else if (action == "Set as Default Hard Card")
                {
                    await ConfirmDefaultHardCard();
                }
            }
            catch (Exception ex)
            {
            }
        }

        
        /// <summary>
        /// Closes the rename UI first, then persists whatever CurrentLicense holds at that moment
        /// through the license service.
        /// </summary>
        async void OnSaveNameCommand()
        {
            try
            {
                IsChangingName = false;
                await _licenseService.UpdateLicense(CurrentLicense);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Flips between licenses and blinds, then updates the button text so it names the list
        /// that is not currently shown.
        /// </summary>
        async void OnToggleWaterfowlBlinds() {
            try {
                ShowingLicenses = !ShowingLicenses;
                UpdateLicenseButton();
            }
            catch (Exception ex) {

            }
        }

        /// <summary>
        /// Button text names the other list: while licenses are shown it offers blinds, and the
        /// reverse.
        /// </summary>
        private void UpdateLicenseButton() {
            if (ShowingLicenses) {
                LicensesButtonText = "View Waterfowl Blinds";
            }
            else {
                LicensesButtonText = "View Licenses";
            }
        }

        private HtmlWebViewSource _licenseSource;
        public HtmlWebViewSource LicenseSource
        {
            get { return _licenseSource; }
            set
            {
                if (Equals(_licenseSource, value))
                    return;
                _licenseSource = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Fills LicenseSource for the non-native view. It shows the image when data exists, a
        /// plain HTML notice when no license is required, and otherwise an alert.
        /// </summary>
        private void LoadLicenseImage()
        {
            if (CurrentLicense.licenseData != null)
            {
                // The base64 data goes straight into the data URI of baseLicenseHtml, so
                // licenseData must already be base64 PNG text.
                var html = string.Format(baseLicenseHtml, CurrentLicense.licenseData, "Customer License");
                LicenseSource = new HtmlWebViewSource() { Html = html };
            }
            else
            { 
                if (CurrentLicense.licenseData == null && !_configService.Config.LicensingConfig.IsRequired)
                {
                    // The HTML embeds the customer's name and id directly, with a large body font
                    // so it stays readable in the web view.
                    var html = "<html><head><style>body {font-size: 50px}</style></head><body><p><center><b>There was no license to load</b></center></p><p><center>If you would like to purchase a license, please select <b>'Purchase License'</b> from the home page.</center></p><p><center>Customer Name: " + CurrentLicense.Name + "</center></p><p><center>Your customer ID is: " + CurrentLicense.customerId + "</center></p></body></html>";
                    LicenseSource = new HtmlWebViewSource() { Html = html };
                }
                else
                {
                    _dialogService.DisplayAlertAsync("Unable to load image", "Unable to load license, please resync and try again", "Ok");
                }
            }
            ;

        }
        /// <summary>
        /// Same sync as the non-native branch of OnSyncCommand, but it shows an Acr loading dialog.
        /// The finally block disposes that dialog whether the sync succeeds or throws.
        /// </summary>
        private async Task SyncLicense()
        {
            IProgressDialog progress = null;
            try
            {
                StoredLicense license = null;
                progress = UserDialogs.Instance.Loading("Syncing...", null, null, true);
                license = await _licenseService.SyncLicense(CurrentLicense);
                // Only non-empty image data counts as success here. The config's IsRequired flag
                // is not consulted.
                if (!string.IsNullOrEmpty(license.licenseData))
                {
                    CurrentLicense = license;
                    LoadLicenseImage();
                    await _dialogService.DisplayAlertAsync("Sync Complete", "Your license has been synced", "Ok");
                    _eventAggregator.GetEvent<RefreshLicensesEvent>().Publish();
                }
                else
                {
                    await _dialogService.DisplayAlertAsync("Error", "No Valid Licenses", "Ok");
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (progress != null)
                    progress.Dispose();
            }
        }
        /// <summary>
        /// The order matters: delete first, then leave this page, then publish the refresh so the
        /// previous page reloads a list without the deleted license.
        /// </summary>
        private async Task ConfirmDelete()
        {
            var response = await _dialogService.DisplayAlertAsync("Confirm", "Are you sure you want to delete this license?", "Yes", "No");
            if (response)
            {
                await DeleteLicense();
                await _navigationService.GoBackAsync();
                _eventAggregator.GetEvent<RefreshLicensesEvent>().Publish();
            }
        }

        private async Task DeleteLicense()
        {
            try
            {
                await _licenseService.DeleteLicense(CurrentLicense);
                
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// When offline, it shows the shared full-page message and returns before touching the
        /// permit service. Its OK button only hides the message.
        /// </summary>
        private async Task SyncPermits()
        {

            if (!CrossConnectivity.Current.IsConnected)
            {
                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                FullPageMessageButtonCommand = new DelegateCommand(() => {
                    this.ShowingFullPageMessage = false;
                });
                this.ShowingFullPageMessage = true;
                return;
            }


            
                // The loading overlay is hidden only after the sync completes. The customer id
                // must parse as an Int32 for Convert.ToInt32, and the license label is passed
                // along with it.
                UserDialogs.Instance.ShowLoading("Syncing Permits...");
                await _permitService.SyncCustomerPermits(Convert.ToInt32(CurrentLicense.customerId), CurrentLicense.licenseLabel);
                _eventAggregator.GetEvent<RefreshPermitsEvent>().Publish();
                UserDialogs.Instance.HideLoading();

        }

        /// <summary>
        /// Navigates to the QR page by its registered name. It is shared by ShowQRCodeCommand and
        /// the action sheet's "Show QR Code" entry.
        /// </summary>
        public async void ShowQRCode()
        {
            await _navigationService.NavigateAsync("SyteTraQRCodePage");
        }

        /// <summary>
        /// Cache file is named "{customerId}_demographics.json" and holds the JSON form of the
        /// argument. GetSavedDemographics reads the same name back.
        /// </summary>
        public void SaveCustomerDemographics(CustomerDemographics demographics)
        {
            var filename = CurrentLicense.customerId + "_demographics.json";
            var content = JsonConvert.SerializeObject(demographics);
            DependencyService.Get<IFileService>().SaveFile(filename, content);
        }

        /// <summary>
        /// Reads the file named from CurrentLicense.customerId. The result is whatever the JSON
        /// deserializes to, so a cached null gives null.
        /// </summary>
        public CustomerDemographics GetSavedDemographics()
        {
            var filename = CurrentLicense.customerId + "_demographics.json";
            var customerData = DependencyService.Get<IFileService>().LoadFile(filename);
            var demographics = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerDemographics>(customerData);
            return demographics;
        }

        /// <summary>
        /// The file name comes from license.Id, for example Id 42 gives "42_licenseInfo.json". Each
        /// save overwrites the previous file for that Id.
        /// </summary>
        public void SaveLicenseInfo(CustomerLicense license)
        {
            var filename = string.Format( "{0}_licenseInfo.json", license.Id);
            var content = JsonConvert.SerializeObject(license);
            DependencyService.Get<IFileService>().SaveFile(filename, content);
        }

        /// <summary>
        /// Used by the offline path with CurrentLicense.customerId. CheckAndActForConnectivity
        /// treats a null result as "no cached license".
        /// </summary>
        public CustomerLicense GetSavedLicenseData(string customerId)
        {
            var filename = customerId + "_licenseInfo.json";
            var customerData = DependencyService.Get<IFileService>().LoadFile(filename);
            var licenseInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerLicense>(customerData);
            return licenseInfo;
        }

        /// <summary>
        /// The file name uses the "_waterflowblinds.json" suffix, which GetSavedWaterfowlBlinds
        /// matches exactly.
        /// </summary>
        public void SaveWaterfowlBlinds(List<WaterfowlBlinds> waterfowlBlinds) {
            var filename = CurrentLicense.customerId + "_waterflowblinds.json";
            var content = JsonConvert.SerializeObject(waterfowlBlinds);
            DependencyService.Get<IFileService>().SaveFile(filename, content);
        }

        public List<WaterfowlBlinds> GetSavedWaterfowlBlinds(string customerId) {
            var filename = customerId + "_waterflowblinds.json";
            var customerData = DependencyService.Get<IFileService>().LoadFile(filename);
            var waterfowlBlinds = Newtonsoft.Json.JsonConvert.DeserializeObject<List<WaterfowlBlinds>>(customerData);
            return waterfowlBlinds;
        }

        /// <summary>
        /// Returns a fresh random GUID string on each call, so every biometric enrollment gets a
        /// new device id.
        /// </summary>
        public string GenerateNewBiometricsToken(string cid)
        {
            var nUID = System.Guid.NewGuid().ToString();
     

            return nUID;

        }

        /// <summary>
        /// Marks this license as the primary user, confirms it, then offers biometric login when
        /// the config enables it and the device reports biometrics as available. iOS and Android
        /// run the same enrollment steps with different prompt text. Other platforms stop after the
        /// confirmation.
        /// </summary>
        public async void MakeUserPrimary()
        {
            try{
                await _licenseService.UpdatePrimaryUser(CurrentLicense);
                var response = await _dialogService.DisplayAlertAsync("Complete", "Primary user updated.", "Okay");

                if (AppConfig.UseBiometrics && await Xamarin.Forms.DependencyService.Get<IBiometricAuthenticateService>().isBiometricsAvailableAsync())
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        response = await _dialogService.DisplayAlertAsync("Enable Face ID or Touch ID", "Enable biometrics to quickly log into your SyteTra account next time!", "Yes", "No");

                        if (response)
                        {
                            var phoneConfirmed = await Xamarin.Forms.DependencyService.Get<IBiometricAuthenticateService>().DoBiometricsAsync();

                            if (phoneConfirmed)
                            {
                                // On a successful biometric check the new GUID is stored as
                                // DeviceId and, inside a JSON BiometricsModel, as BiometricToken.
                                // It is also handed to the biometrics service.
                                var nUID = GenerateNewBiometricsToken(CurrentLicense.customerId);
                                CrossSettings.Current.AddOrUpdateValue("DeviceId", nUID);

                                BiometricsModel AccountModel = new BiometricsModel
                                {
                                    DeviceId = nUID,
                                    CustomerID = CurrentLicense.customerId
                                };

                                string converter = JsonConvert.SerializeObject(AccountModel);

                                CrossSettings.Current.AddOrUpdateValue("BiometricToken", converter.ToString());

                                var newBioAccount = JsonConvert.DeserializeObject<BiometricsModel>(
                                CrossSettings.Current.GetValueOrDefault("BiometricToken", ""));

                                _biometricsService.SetUserToken(AccountModel);

                                // Two flags are set: the global IsBiometricsEnabled and a setting
                                // whose key is the customer id itself, which records enrollment
                                // for this customer.
                                CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
                                CrossSettings.Current.AddOrUpdateValue(CurrentLicense.customerId, true);
                            }
                        }
                        else
                        { 
                            // Declining the prompt turns both flags off. A failed biometric check
                            // after accepting leaves them unchanged.
                            CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
                            CrossSettings.Current.AddOrUpdateValue(CurrentLicense.customerId, false);
                        } 
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        response = await _dialogService.DisplayAlertAsync("Enable fingerprint or facial ID.", "Enable biometrics to quickly log into your SyteTra account next time!    ", "Yes", "No");

                        if(response){
                            var phoneConfirmed = await Xamarin.Forms.DependencyService.Get<IBiometricAuthenticateService>().DoBiometricsAsync();

                            if (phoneConfirmed)
                            {
                                var nUID = GenerateNewBiometricsToken(CurrentLicense.customerId);
                                CrossSettings.Current.AddOrUpdateValue("DeviceId", nUID);

                                BiometricsModel AccountModel = new BiometricsModel
                                {
                                    DeviceId = nUID,
                                    CustomerID = CurrentLicense.customerId
                                };

                                string converter = JsonConvert.SerializeObject(AccountModel);

                                CrossSettings.Current.AddOrUpdateValue("BiometricToken", converter.ToString());

                                var newBioAccount = JsonConvert.DeserializeObject<BiometricsModel>(
                                CrossSettings.Current.GetValueOrDefault("BiometricToken", ""));

                                _biometricsService.SetUserToken(AccountModel);

                                CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
                                CrossSettings.Current.AddOrUpdateValue(CurrentLicense.customerId, true);
                            }
                        }
                        else
                        { 
                            // Same reset as on iOS: declining clears both the global flag and the
                            // per-customer flag.
                            CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
                            CrossSettings.Current.AddOrUpdateValue(CurrentLicense.customerId, false);
                        } 
                    }
                }
            }
            catch(Exception e){
            }
        }

        /// <summary>
        /// After the service marks this customer's hard card as default, CurrentLicense is reloaded
        /// from the stored licenses so HardCardDisplayDefault reflects the change and the options
        /// sheet stops offering it. If no stored license matches the id, CurrentLicense becomes
        /// null.
        /// </summary>
        public async Task ConfirmDefaultHardCard()
        {
            var response = await _dialogService.DisplayAlertAsync("Confirm", "This is the hard card that will show first when viewing electronic hard cards on this device. Are you sure?", "Yes", "No");
            if (response)
            {
                await _licenseService.SetDefaultHardCard(CurrentLicense.customerId);

                var licenses = await _licenseService.GetExistingLicenses();
                CurrentLicense = licenses.FirstOrDefault(x => x.customerId == CurrentLicense.customerId);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The order matters: services and the config are assigned, commands are created and
        /// CurrentLicense is read from disk before the first OnSyncCommand call, since that call
        /// dereferences all of them.
        /// </summary>
        public SyteTraLicenseViewPageViewModel(ILicenseService licenseService, IBiometricsService biometricsService, IPermitService permitService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            _licenseService = licenseService;
            _permitService = permitService;
            _logService = logService;
            _biometricsService = biometricsService;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _configService = configService;
            _logService.Track(LOG_SOURCE, "License View Page", null);

            PageTitle = "View License";
            IsChangingName = false;

            AppConfig = _configService.Config;
            // Decides once, at construction, whether syncs take the native or the HTML branch.
            ShowNativeView = AppConfig.NativeLicenseView;

            SyncCommand = new DelegateCommand(OnSyncCommand);
            OptionsCommand = new DelegateCommand(OnOptionsCommand);
            SaveNameCommand = new DelegateCommand(OnSaveNameCommand);
            ShowQRCodeCommand = new DelegateCommand(ShowQRCode);
            ToggleWaterfowlBlinds = new DelegateCommand(OnToggleWaterfowlBlinds);

            // The current license comes from currentLicense.json. Every later sync and file name
            // depends on its customerId.
            CurrentLicense = GetCurrentLicenseInfo();

            // Any CustomerLicenseSet message sent by this view model type triggers a fresh sync on
            // this instance.
            MessagingCenter.Subscribe<SyteTraLicenseViewPageViewModel>(this, "CustomerLicenseSet", (sender) => {
                OnSyncCommand();
            });
            // Starts the first sync without awaiting it, so the constructor returns while the
            // network calls are still running.
            OnSyncCommand();

        }

        /// <summary>
        /// Deserializes the single StoredLicense kept in currentLicense.json. The result is
        /// whatever that file's JSON produces.
        /// </summary>
        public StoredLicense GetCurrentLicenseInfo()
        {
            var filename = "currentLicense.json";
            var customerData = DependencyService.Get<IFileService>().LoadFile(filename);
            var licenses = Newtonsoft.Json.JsonConvert.DeserializeObject<StoredLicense>(customerData);
            return licenses;
        }
        #endregion
        #region Lifecycle methods

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// When a customer id is present, it adds "customerId, Name" under the key customerInfo,
        /// for example "123, Pat", creating a parameter set if none was passed.
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            if (CurrentLicense.customerId != null)
            {
                if (parameters == null)
                    parameters = new NavigationParameters();
                var customerInfo = CurrentLicense.customerId + ", " + CurrentLicense.Name;
                parameters.Add("customerInfo", customerInfo);
            }
        }

        /// <summary>
        /// Returns true when connected and does nothing else in that case. When offline, it fills
        /// the view from cached files, shows a full-page message and returns false, so
        /// OnSyncCommand skips every server call.
        /// </summary>
        public bool CheckAndActForConnectivity()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                CustomerLicense response = GetSavedLicenseData(CurrentLicense.customerId);
                if (response != null)
                {
                    IsBusy = false;
                    // The cached list is sorted but not filtered by the expiration cutoff, and
                    // IsExpired is not recomputed. Entries keep the values they were saved with.
                    AllLicenses = response.Licenses.OrderByDescending(x => x.ExpirationDate).ToList();
                    CustomerDemographics = GetSavedDemographics();
                    var customerString = _configService.Config.CustomerLabel;
                    // CustomerDOB still holds whatever was set before. At first launch that is the
                    // initial empty string, so only " - " or a trailing newline follows the id.
                    CustomerDetailsPortrait = customerString + ": " + CurrentLicense.customerId + "\n" + CustomerDOB;
                    CustomerDetailsLandscape = customerString + ": " + CurrentLicense.customerId + " - " + CustomerDOB;

                    // The message shows the cache's SaveDate in the short date format, so the user
                    // knows how old the list is.
                    ShowNetworkErrorWithSavedLicense(response.SaveDate);
                    try
                    {
                        // Cached blinds are loaded only when the blinds URL is configured,
                        // matching the online path. Failures are logged under
                        // SAVEDWATERFOWLBLINDS.
                        if (_configService.Config.Urls["GETCUSTOMERWATERFOWLBLINDS"] != null) {
                            WaterfowlBlinds = GetSavedWaterfowlBlinds(CurrentLicense.customerId);
                        }

                        
                    }
                    catch (Exception ex) {
                        _logService.LogHigh("SAVEDWATERFOWLBLINDS", ex.Message, ex);
                    }
                   
                }
                else
                {
                    // With no cache, only the detail strings are set. AllLicenses and
                    // WaterfowlBlinds keep their current values.
                    IsBusy = false;
                    var customerString = _configService.Config.CustomerLabel;
                    CustomerDetailsPortrait = customerString + ": " + CurrentLicense.customerId + "\n" + CustomerDOB;
                    CustomerDetailsLandscape = customerString + ": " + CurrentLicense.customerId + " - " + CustomerDOB;
                    ShowNetworkErrorWithOutSavedLicense();
                }
                return false;
            }
            return true;
        }


        /// <summary>
        /// Configures the base class's full-page overlay with the cache date. Its OK command just
        /// hides the overlay again.
        /// </summary>
        public void ShowNetworkErrorWithSavedLicense(DateTime lastSaveDate)
        {
            FullPageMessageTitle = "No Internet Connection";
            FullPageMessageText = string.Format("Sorry, this feature requires an internet connection. This license list is saved from your last load on {0:d}", lastSaveDate);
            FullPageMessageButtonText = "OK";
            FullPageMessageButtonCommand = new DelegateCommand(() => {
                this.ShowingFullPageMessage = false;
            });
            this.ShowingFullPageMessage = true;
        }

     
        /// <summary>
        /// Same overlay as the saved-license case, but the text only asks the user to retry,
        /// because there is nothing cached to show.
        /// </summary>
        public void ShowNetworkErrorWithOutSavedLicense()
        {
            FullPageMessageTitle = "No Internet Connection";
            FullPageMessageText = "Sorry, this feature requires an internet connection. Please try again later.";
            FullPageMessageButtonText = "OK";
            FullPageMessageButtonCommand = new DelegateCommand(() => {
                this.ShowingFullPageMessage = false;
            });
            this.ShowingFullPageMessage = true;
        }

		#endregion

		#region barcode

		/// <summary>
		/// XOR operand applied to the numeric customer id when barcode encryption is enabled.
		/// </summary>
		private const int validationKey = 161582093;

		/// <summary>
		/// Chooses the QR payload, then builds a new 200 by 200 QR view with no margin. The payload
		/// is either the encoded id when EncryptBarcode is set, or the plain "customerId, Name"
		/// text.
		/// </summary>
		public void GenerateQRCode()
        {

            if (_configService.Config.LicensingConfig.EncryptBarcode)
            {
                // The customer id must parse as an Int32 here, otherwise Convert throws.
                CustomerInfo = EncryptBarcode(Convert.ToInt32(CurrentLicense.customerId));
            }
            else
            {
                CustomerInfo = CurrentLicense.customerId + ", " + CurrentLicense.Name;
            }

            barcode = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingBarcodeImageView",
            };
            barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            barcode.BarcodeValue = CustomerInfo;
            barcode.BarcodeOptions.Width = 200;
            barcode.BarcodeOptions.Height = 200;
            barcode.BarcodeOptions.Margin = 0;
         }

        /// <summary>
        /// Encodes the id in three steps: XOR it with validationKey, Base64 the UTF-8 bytes of the
        /// resulting decimal text, then reverse the characters. For example, if the XOR result were
        /// 5, "5" becomes "NQ==" and then "==QN".
        /// </summary>
        private string EncryptBarcode(int customerId)
        {
            var i = customerId ^ validationKey;
            var e = new string(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(i.ToString())).ToCharArray().Reverse().ToArray());
            // A non-empty EncryptionFormat from the config wraps the encoded text through its {0}
            // placeholder. Without one the text is returned unchanged.
            return string.Format(!string.IsNullOrEmpty(_configService.Config.LicensingConfig.EncryptionFormat) ? _configService.Config.LicensingConfig.EncryptionFormat : "{0}", e);
        }
        #endregion
        
    }
}
