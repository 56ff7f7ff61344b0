/*
 * Drives a configurable form page: on navigation it loads the named form's definition from the
 * shared config and wraps its questions for display. It can then show a first-time prompt, require
 * a stored license and capture a GPS position. Saving validates the visible answers and builds a
 * record whose URLs, result types and flags come from the form definition. It may store the record
 * first, then sends it when a connection exists, and the form type decides how the reply is read.
 * County, land type and WMA selections cascade through their setters, each change resetting the
 * choices below it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyteTra.Core.Controls;
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Forms;
using SyteTra.Logging;
using NodaTime;
using NodaTime.Text;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using SyteTra.Core.Views;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Plugin.Settings;
using SyteTra.Logging.MobileCenter;
using Xamarin.Forms.PlatformConfiguration;


namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// CurrentPosition, _configService, _eventAggregator, the location error messages and the
    /// full-page message properties used below are inherited, since this class does not declare
    /// them.
    /// </summary>
    public class SyteTraFormPageViewModel : LocationViewModelBase
    {
        #region Properties

        /// <summary>
        /// True only while SaveForm is running; it is set and cleared only inside SaveForm.
        /// </summary>
        private bool _savingForm;

        /// <summary>
        /// Limits the first-time prompt to one showing per view model instance, even when the page
        /// is navigated to again.
        /// </summary>
        private bool firstTimeMessageShown;

        private IFormsService _formsService;
        private ILicenseService _licenseService;
        private ILocationService _locationService;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;

        public string FormName
        {
            get => formName;
            set
            {
                if (string.Equals(formName, value))
                    return;
                formName = value;
                OnPropertyChanged(nameof(FormName));
            }
        }
        private string formName;

        /// <summary>
        /// The forms section of the app config, set in OnNavigatingTo; the save and license steps
        /// read its redirect settings and no-license message.
        /// </summary>
        public FormsConfig Config
        {
            get => config;
            set
            {
                if (Equals(config, value))
                    return;
                config = value;
                OnPropertyChanged(nameof(Config));
            }
        }
        private FormsConfig config;

        /// <summary>
        /// The definition of the form named by FormName, looked up in FormsList; it supplies the
        /// questions, URLs, flags and messages used by every step below.
        /// </summary>
        public Form FormConfig
        {
            get => formConfig;
            set
            {
                if (Equals(formConfig, value))
                    return;
                formConfig = value;
                OnPropertyChanged(nameof(FormConfig));
            }
        }
        private Form formConfig;

        /// <summary>
        /// Starts as an empty collection from the constructor, so the license count check has a
        /// list to read; it is replaced only when the license service returns a non-null list.
        /// </summary>
        public ObservableCollection<StoredLicenseMini> ExistingLicenses
        {
            get => existingLicenses;
            set
            {
                if (Equals(existingLicenses, value))
                    return;
                existingLicenses = value;
                OnPropertyChanged(nameof(ExistingLicenses));
            }
        }
        private ObservableCollection<StoredLicenseMini> existingLicenses;

        public StoredLicenseMini SelectedLicense
        {
            get => selectedLicense;
            set
            {
                if (Equals(selectedLicense, value))
                {
                    return;
                }
                selectedLicense = value;
                OnPropertyChanged(nameof(SelectedLicense));
            }
        }
        private StoredLicenseMini selectedLicense;

        /// <summary>
        /// Display wrappers for the form's questions; only those with IsVisible set are validated
        /// and sent.
        /// </summary>
        public ObservableCollection<QuestionHelper> ListOfQuestions
        {
            get => listOfQuestions;
            set
            {
                if (Equals(listOfQuestions, value))
                    return;
                listOfQuestions = value;
                OnPropertyChanged(nameof(ListOfQuestions));
            }
        }
        private ObservableCollection<QuestionHelper> listOfQuestions;

        public DelegateCommand SaveCommand
        {
            get => saveCommand;
            private set
            {
                if (Equals(saveCommand, value))
                    return;
                saveCommand = value;
                OnPropertyChanged(nameof(SaveCommand));
            }
        }
        private DelegateCommand saveCommand;

        /// <summary>
        /// Created anew on each navigation when the form captures GPS on create; its Location is
        /// copied into CurrentPosition.
        /// </summary>
        public LocationModel locationModel
        {
            get => _locationModel;
            set
            {
                if (Equals(_locationModel, value))
                    return;
                _locationModel = value;
                OnPropertyChanged(nameof(locationModel));
            }
        }
        private LocationModel _locationModel;

        private County _selectedCounty;
        /// <summary>
        /// Each county change first clears the land type and WMA and hides both dropdowns, then
        /// decides what to show. With a non-empty WMA list, the county's WMAs are filtered. With no
        /// WMA list at all, the land type dropdown is shown. With an empty list, both dropdowns
        /// stay hidden.
        /// </summary>
        public County SelectedCounty
        {
            get => _selectedCounty;
            set
            {
                if (_selectedCounty != value)
                {
                    _selectedCounty = value;
                    OnPropertyChanged(nameof(SelectedCounty));

                    // Clearing the land type before FilterWMAs matters, because the land type
                    // setter reads FilteredWMAs to decide the WMA dropdown.
                    SelectedLandType = null;
                    ShowLandTypeDropdown = false;

                    SelectedWMA = null;
                    ShowWMADropdown = false;

                    // A null county leaves both selections cleared and both dropdowns hidden.
                    if (_selectedCounty != null)
                    {
                        if (_configService.Config.WildlifeManagementAreas != null &&
                            _configService.Config.WildlifeManagementAreas.Count > 0)
                        {
                            FilterWMAs(_selectedCounty);

                            // If the county has matching WMAs, the user picks a land type. If it
                            // has none, the first non-public land type is chosen, and because that
                            // type is not public its setter keeps the WMA dropdown hidden.
                            if (FilteredWMAs?.Count > 0)
                                ShowLandTypeDropdown = true;
                            else
                                SelectedLandType = _configService.Config.LandTypes.FirstOrDefault(x =>
                                    x.Public == false);
                        }
                        else if (_configService.Config.WildlifeManagementAreas == null)
                        {
                            ShowLandTypeDropdown = true;
                        }
                    }
                }
            }
        }


        private LandType _selectedLandType;

        /// <summary>
        /// The WMA dropdown shows only when a county is chosen, at least one filtered WMA exists
        /// and the land type is public. For example, a county with 3 WMAs and a land type with
        /// Public false gives a hidden dropdown.
        /// </summary>
        public LandType SelectedLandType
        {
            get => _selectedLandType;
            set
            {
                if (Equals(_selectedLandType, value))
                    return;
                _selectedLandType = value;
                OnPropertyChanged(nameof(SelectedLandType));

                if (value == null)
                    ShowWMADropdown = false;
                else
                    ShowWMADropdown = _selectedCounty != null && FilteredWMAs?.Count > 0 && value.Public;
            }
        }

        private bool _showLandTypeDropdown;

        public bool ShowLandTypeDropdown
        {
            get => _showLandTypeDropdown;
            set
            {
                if (_showLandTypeDropdown == value)
                    return;

                _showLandTypeDropdown = value;
                OnPropertyChanged(nameof(ShowLandTypeDropdown));
            }
        }

        private bool _showWMADropdown;

        public bool ShowWMADropdown
        {
            get => _showWMADropdown;
            set
            {
                if (_showWMADropdown == value)
                    return;

                _showWMADropdown = value;
                OnPropertyChanged(nameof(ShowWMADropdown));
            }
        }

        /// <summary>
        /// Replaced by FilterWMAs with the WMAs linked to the selected county, sorted by name.
        /// </summary>
        private ObservableCollection<WMA> _filteredWMAs;

        public ObservableCollection<WMA> FilteredWMAs
        {
            get => _filteredWMAs;
            set
            {
                if (Equals(_filteredWMAs, value))
                    return;
                _filteredWMAs = value;
                OnPropertyChanged(nameof(FilteredWMAs));
            }
        }

        private WMA _selectedWMA;

        public WMA SelectedWMA
        {
            get => _selectedWMA;
            set
            {
                if (Equals(_selectedWMA, value))
                    return;
                _selectedWMA = value;
                OnPropertyChanged(nameof(SelectedWMA));
            }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// The services are kept for the later steps. The three MessagingCenter subscriptions take
        /// position updates and location failures from any IGeoLocation sender, with this instance
        /// as the subscriber.
        /// </summary>
        public SyteTraFormPageViewModel(IFormsService formsService, ILicenseService licenseService,
            ILocationService locationService,
            INavigationService navigationService, IPageDialogService dialogService, IConfigService configService,
            IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            _formsService = formsService;
            _licenseService = licenseService;
            _locationService = locationService;
            _navigationService = navigationService;
            _dialogService = dialogService;

            SaveCommand = new DelegateCommand(OnSaveCommand);
            ClearAnswers();
            ExistingLicenses = new ObservableCollection<StoredLicenseMini>();

            // Default handler for the full-page message button; DoNavigatedTo replaces it with its
            // own handler when no licenses are stored.
            FullPageMessageButtonCommand = new DelegateCommand(OnFullPageMessageOkCommand);

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", (sender, args) =>
            {
                try
                {
                    // A position with either coordinate exactly zero is ignored, so
                    // CurrentPosition keeps its last value; for example (45.2, 0) is dropped.
                    if (args.Latitude != 0 && args.Longitude != 0)
                    {
                        CurrentPosition = args;
                    }
                }
                catch (Exception)
                {
                    ShowPrimaryErrorMessage();
                }
            });

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationError",
                (sender, args) => { ShowLocationErrorMessage(); });

            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationServiceNotEnabled",
                (sender, args) => { ShowLocationServiceErrorMessage(); });
        }

        #endregion

        /// <summary>
        /// Navigates to the link of a ListPageItem; any other argument, including null, is ignored.
        /// </summary>
        async void OnButtonBarButtonEvent(object obj)
        {
            var item = obj as ListPageItem;
            if (item != null) await NavigateToListItem(item);
        }

        private async Task NavigateToListItem(ListPageItem item)
        {
            await _navigationService.NavigateAsync(item.Link);
        }

        /// <summary>
        /// Has the void signature a DelegateCommand needs and awaits the save chain.
        /// </summary>
        private async void OnSaveCommand()
        {
            await DoSaveCommand();
        }

        private async Task DoSaveCommand()
        {
            await SaveForm();
        }

        /// <summary>
        /// Checks each visible question by the game check's rules: an answer that can't be empty
        /// must be given, and a number must be valid, of the expected digits and within its range.
        /// The first failure is alerted.
        /// </summary>
        private bool ValidateData()
        {
            foreach (QuestionHelper question in ListOfQuestions)
            {
                if (!question.IsVisible)
                    continue;
                var q = question.Question;
                // The date control leaves DateTime.MinValue when no date was entered.
                var answer = Equals(q.Answer, DateTime.MinValue) ? null : q.Answer?.ToString();
                if (string.IsNullOrEmpty(answer))
                {
                    if (q.CanBeEmpty)
                        continue;
                    _dialogService.DisplayAlertAsync(q.Text + " Required", "Please provide an answer for the question:\n\"" + q.Text + "\"", "OK");
                    return false;
                }
                if (q.Type != QuestionType.Number)
                    continue;
                // The checks run in order, and only the first failing one sets the message.
                // ExpectedDigits compares the length of the raw answer text, so with 5 expected
                // "01234" passes but "1234" fails, and a value below zero skips the check. A
                // minimum or maximum of zero or less is not enforced, so MinNumValue 0 with
                // MaxNumValue 100 checks only the upper bound.
                string error = null;
                // decimal.TryParse reads the text with the current culture. When decimals are not
                // allowed, a value with a fractional part fails, so 12.5 fails but 12.0 passes,
                // since it truncates to itself.
                if (!decimal.TryParse(answer, out decimal number) || (!q.AllowDecimal && decimal.Truncate(number) != number))
                    error = "Please enter a valid number for " + q.Text;
                else if (q.ExpectedDigits > -1 && answer.Length != q.ExpectedDigits)
                    error = string.Format("Please enter a {0} number for {1}.", q.ExpectedDigits, q.Text);
                else if ((q.MinNumValue > 0 && number < (decimal)q.MinNumValue) || (q.MaxNumValue > 0 && number > (decimal)q.MaxNumValue))
                    error = string.Format("Please enter a number between {0} and {1}", q.MinNumValue, q.MaxNumValue);
                if (error != null)
                {
                    // A configured CustomErrorMessage replaces the built-in message for every kind
                    // of number failure.
                    _dialogService.DisplayAlertAsync(q.Text + " Invalid", q.CustomErrorMessage ?? error, "OK");
                    return false;
                }
            }
            return true;
        }

        private async Task SaveForm()
        {
            // Re-entry guard: a second tap while a save is still awaiting the server returns at
            // once, so one form is never submitted twice. The finally below clears the flag on
            // every way out.
            if (_savingForm)
                return;
            _savingForm = true;

            try
            {
            if (!ValidateData())
            {
                return;
            }

            // Only visible questions go into the record, together with the AdditionalData taken
            // from the form definition.
            var data = new FormsData
            {
                Questions = GetVisibleQuestions(ListOfQuestions),
                AdditonalData = FormConfig.AdditionalData
            };

            // Each save gets a new Guid id. SentDate starts at DateTime.MinValue, and Sent is set
            // only after a confirmed reply.
            var formsRecord = new FormsRecord
            {
                Id = Guid.NewGuid().ToString(),
                FormName = FormName,
                Data = data,
                CreateDate = DateTime.Now,
                SentDate = DateTime.MinValue,
                DebugMode = FormConfig.DebugMode
            };
            // Each endpoint is the FORMSBASEURL value followed directly by the form's relative
            // path, with no separator added between them.
            if (!string.IsNullOrWhiteSpace(FormConfig.CreateUrl))
            {
                formsRecord.SendUrl = string.Format("{0}{1}", _configService.Config.GetUrl("FORMSBASEURL"),
                    FormConfig.CreateUrl);
            }
            if (!string.IsNullOrWhiteSpace(FormConfig.CompleteUrl))
            {
                formsRecord.CompleteUrl = string.Format("{0}{1}", _configService.Config.GetUrl("FORMSBASEURL"),
                    FormConfig.CompleteUrl);
            }
            formsRecord.SendResultType = FormConfig.CreateResultType;
            formsRecord.SendErrorType = FormConfig.CreateErrorType;
            formsRecord.CompleteResultType = FormConfig.CompleteResultType;
            formsRecord.CompleteErrorType = FormConfig.CompleteErrorType;
            formsRecord.RequireCompletion = FormConfig.RequireCompletion;
            // The coordinates are whatever CurrentPosition holds at save time, which may be a
            // later LocationChanged update rather than the value read on navigation.
            if (FormConfig.CaptureGPSLocationCreate)
            {
                formsRecord.CreateLatitude = CurrentPosition.Latitude;
                formsRecord.CreateLongitude = CurrentPosition.Longitude;
            }
            // With store-and-forward on, the record goes to the forms service before any send
            // attempt, including when there is no connection.
            if (FormConfig.StoreAndForwardEnabled)
            {
                await _formsService.AddOrUpdate(formsRecord);
            }
            if (CrossConnectivity.Current.IsConnected)
            {
                string returnValue = null;
                // The form type decides how the reply is read: a license lookup expects customer
                // data or an errorCode, and every other type expects a ConfirmationNumber.
                switch (FormConfig.FormType)
                {
                    case FormType.LicenseLookup:
                        UserDialogs.Instance.ShowLoading("Searching...");
                        returnValue = await _formsService.Send(formsRecord);

                        if (FormConfig.DebugMode)
                            await _dialogService.DisplayAlertAsync("Result", JsonConvert.SerializeObject(returnValue), "OK");

                        if (returnValue != null)
                        {
                            var result = JObject.Parse(returnValue);
                            // Any reply text containing errorCode is treated as an error. Its code
                            // is matched against the form's ErrorList for a configured title and
                            // message, and otherwise the server's errorMessage is shown.
                            if (returnValue.Contains("errorCode"))
                            {
                                UserDialogs.Instance.HideLoading();
                                var errorValue = GetFormError(result["errorCode"].ToString());
                                if (errorValue != null)
                                {
                                    await _dialogService.DisplayAlertAsync(errorValue.ErrorTitle, errorValue.ErrorMessage, "OK");
                                }
                                else
                                {
                                    await _dialogService.DisplayAlertAsync("Lookup Failure", "We were unable to find your customer info due to the following error:\n\n" + result["errorMessage"],
                                        "OK");
                                }
                            }
                            else
                            {
                                // On success the parsed customer data is passed back to the
                                // previous page under the lookupResult key.
                                var customerInfo = result.ToObject<CustomerInformation>();
                                var parameters = new NavigationParameters();
                                parameters.Add("lookupResult", customerInfo);
                                await _navigationService.GoBackAsync(parameters);
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            await _dialogService.DisplayAlertAsync("Lookup Failure","We were unable to find your customer info due to an issue communicating with the server","OK");
                        }

                        UserDialogs.Instance.HideLoading();
                        break;
                    default:
                        UserDialogs.Instance.ShowLoading("Sending Data...");
                        returnValue = await _formsService.Send(formsRecord);

                        if (returnValue != null)
                        {
                            var result = JObject.Parse(returnValue);
                            // A record is marked sent only when the reply has no ErrorCode and
                            // carries a ConfirmationNumber, and is stored again only when
                            // store-and-forward is on. Otherwise the stored copy keeps its unsent state.
                            if (!result.ContainsKey("ErrorCode") && result["ConfirmationNumber"] != null)
                            {
                                formsRecord.Sent = true;
                                formsRecord.SentDate = DateTime.Now;
                                formsRecord.ConfirmationNumber = (string) result["ConfirmationNumber"];
                                if (FormConfig.StoreAndForwardEnabled)
                                    await _formsService.AddOrUpdate(formsRecord);
                                UserDialogs.Instance.HideLoading();

                                await _dialogService.DisplayAlertAsync(string.Format("{0} Sent", FormConfig.PageTitle),
                                    string.Format("Your {0} has been sent.\n{1}:\n{2}\n\n{3}", FormConfig.PageTitle,
                                        FormConfig.ConfirmationNumberDescription,
                                        result["ConfirmationNumber"], FormConfig.SentDetailMessage), "OK");

                                // A SentFormRedirect of STAY, in any letter case, keeps the page
                                // open with the answers cleared. Any other value publishes the
                                // first tab bar entry as a TabBarButtonEvent.
                                if (Config.SentFormRedirect.ToUpper() == "STAY")
                                {
                                    ClearAnswers();
                                }
                                else
                                {
                                    _eventAggregator.GetEvent<TabBarButtonEvent>()
                                        .Publish(_configService.Config.TabBarData[0]);
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                await _dialogService.DisplayAlertAsync("Send Data Failed", returnValue, "OK");
                            }

                            result = null;
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            await _dialogService.DisplayAlertAsync("Send Data Failed", returnValue, "OK");
                        }
                        break;
                }

                returnValue = null;
            }
            else
            {
                // With no connection nothing is sent; the alert joins the no-connection text with
                // the sent-detail text, and then the first tab bar entry is published.
                await _dialogService.DisplayAlertAsync("No Web Connection",
                    FormConfig.NoWebConnectionMessage + "\n\n" + FormConfig.SentDetailMessage, "OK");

                _eventAggregator.GetEvent<TabBarButtonEvent>().Publish(_configService.Config.TabBarData[0]);
            }

            }
            finally
            {
                // Hides any loading dialog still open after an early return or an exception from
                // the send.
                UserDialogs.Instance.HideLoading();
                _savingForm = false;
            }
        }

        /// <summary>
        /// An entry matches when its ErrorCode's ToString() text exactly equals the server's code.
        /// It returns null when the form has no error list or nothing matches.
        /// </summary>
        private FormError GetFormError(string errorCode)
        {
            var errorList = FormConfig.ErrorList;
            if (errorList == null)
                return null;

            return errorList.FirstOrDefault(x => x.ErrorCode.ToString() == errorCode);
        }

        /// <summary>
        /// Returns the underlying question objects, not their wrappers, in display order.
        /// </summary>
        private List<Question> GetVisibleQuestions(ObservableCollection<QuestionHelper> listOfQuestions)
            =>
            (from item in listOfQuestions where item.IsVisible select item.Question).ToList();

        /// <summary>
        /// Finds the county links whose WMACountyID equals the county's Id, then keeps the WMAs
        /// those links name, sorted by WMAName. A null county changes nothing.
        /// </summary>
        private void FilterWMAs(County county = null)
        {
            if (county != null)
            {
                var wc = _configService.Config.WMACounties.Where(x => x.WMACountyID == county.Id).ToList();
                var _wmas = _configService.Config.WildlifeManagementAreas.Where(x => wc.Any(y => y.WMAID == x.WMAID));
                if (_wmas != null)
                {
                    FilteredWMAs = new ObservableCollection<WMA>(_wmas.OrderBy(x => x.WMAName));
                }
            }
        }

        /// <summary>
        /// Clears answers in both the form definition and the display wrappers; either one may be
        /// null and is then skipped.
        /// </summary>
        private void ClearAnswers()
        {
            if (FormConfig?.Questions != null)
                foreach (var question in FormConfig.Questions)
                    question.Answer = null;

            if (ListOfQuestions != null)
                foreach (var question in ListOfQuestions)
                    question.Question.Answer = null;
        }


        /// <summary>
        /// Each question's answer is cleared as it is wrapped, so a reopened form starts empty.
        /// Every question starts visible, and a null list gives an empty collection.
        /// </summary>
        private ObservableCollection<QuestionHelper> WrapQuestions(List<FormsQuestion> questions)
        {
            var collection = new List<QuestionHelper>();
            if (questions != null)
            {
                foreach (var question in questions)
                {
                    question.Answer = null;
                    collection.Add(new QuestionHelper
                    {
                        Question = question,
                        IsVisible = true
                    });
                }
            }
            return new ObservableCollection<QuestionHelper>(collection);
        }

        /// <summary>
        /// Hides the full-page message, then goes back one page.
        /// </summary>
        async void OnFullPageMessageOkCommand()
        {
            ShowingFullPageMessage = false;
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Runs before OnNavigatedTo, whose steps need the FormConfig set here. Navigating without
        /// a FormName parameter leaves the previously loaded form in place.
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            if (parameters != null && parameters.ContainsKey("FormName"))
            {
                FormName = (string) parameters["FormName"];
                Config = _configService.Config.FormsData;
                FormConfig = _configService.Config.FormsData.FormsList[(string) parameters["FormName"]];
                ListOfQuestions = WrapQuestions(FormConfig.Questions);
            }
        }

        /// <summary>
        /// Hands off to DoNavigatedTo, whose steps run in order: first-time prompt, then license
        /// check, then GPS capture. The first two steps can end the sequence early.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await DoNavigatedTo();
        }

        private async Task DoNavigatedTo()
        {
            // DisplayAlertAsync with two buttons returns true for the accept button. Choosing
            // cancel goes back only when FirstTimeCancelButtonAction is exactly BACK.
            if (FormConfig.ShowFirstTimeMessage && !firstTimeMessageShown)
            {
                firstTimeMessageShown = true;
                var shownAlready = await _dialogService.DisplayAlertAsync(FormConfig.FirstTimeTitle,
                    FormConfig.FirstTimeMessageText, FormConfig.FirstTimeAcceptButtonText,
                    FormConfig.FirstTimeCancelButtonText);
                if (!shownAlready && FormConfig.FirstTimeCancelButtonAction == "BACK")
                {
                    await _navigationService.GoBackAsync();
                    return;
                }
            }

            if (FormConfig.RequireLicense)
            {
                try
                {
                    // Any failure while reading stored licenses is swallowed and leaves the list
                    // as it was, so an empty list then counts as having no licenses.
                    var storedLicenses = await _licenseService.GetExistingLicensesMini();
                    if (storedLicenses != null)
                        ExistingLicenses = new ObservableCollection<StoredLicenseMini>(storedLicenses);
                }
                catch
                {
                    // ignored
                }

                // With no licenses, a full-page message is shown on the main thread. Its button
                // goes back or opens the first dashboard link under the home page, depending on
                // NoLicensesRedirect. The GPS step is skipped.
                if (ExistingLicenses.Count < 1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        FullPageMessageTitle = "No Stored Licenses";
                        FullPageMessageText = Config.NoLicensesMessage;
                        FullPageMessageButtonText = "OK";
                        FullPageMessageButtonCommand = new DelegateCommand(() =>
                        {
                            ShowingFullPageMessage = false;
                            
                            var p = new NavigationParameters();
                            p.Add("from", "Home");
                            
                            if (Config.NoLicensesRedirect.ToUpper() == "GOBACK")
                            {
                                _navigationService.GoBackAsync();
                            }
                            else
                            {
                                _navigationService.NavigateAsync("/MainMasterDetail/MainNavigationPage/SyteTraHomePage/" +
                                                                _configService.Config.DashboardData[0].Link, p);
                            }
                                
                        });
                        ShowingFullPageMessage = true;
                    });
                    
                    return;
                }
                    

                // only single license - go ahead and select it
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Exactly one stored license is preselected; with several, the user must
                    // choose.
                    if (ExistingLicenses.Count == 1)
                        SelectedLicense = ExistingLicenses[0];
                    
                });
            }

            if (FormConfig.CaptureGPSLocationCreate)
            {
                locationModel = new LocationModel();

                // On Android, a disabled location service shows its message and ends setup. On
                // other platforms, the permission and enabled checks below decide whether a
                // position is read.
                if (Device.RuntimePlatform == Device.Android && !_locationService.IsLocationEnabled)
                {
                    ShowLocationServiceErrorMessage();
                    return;
                }

                var permission = await GetLocationPermission();
                if (permission && GetLocationEnabled())
                {
                    locationModel.GetLocation();
                }

                // CurrentPosition takes locationModel.Location even when the checks above
                // prevented a location request.
                CurrentPosition = locationModel.Location;
            }
        }
    }

}
