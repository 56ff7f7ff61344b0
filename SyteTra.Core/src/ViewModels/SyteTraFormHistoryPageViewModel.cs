/*
 * Shows the stored form records newest first, sends offline forms when the page opens or is
 * refreshed, and marks a chosen record complete. OnNavigatingTo picks the form's Config from the
 * "FormName" parameter and fills the list. OnNavigatedTo then runs ProcessUnsent on a background
 * task and, if Config asks for GPS capture, reads a position. Positions also arrive through the
 * MessagingCenter handlers set up in the constructor and land in CurrentPosition, which DoComplete
 * copies onto the record. Config is shared state: OnNavigatingTo sets it, DoComplete and
 * OnNavigatedTo read it, and it stays null when no "FormName" is passed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models.Forms;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Plugin.Connectivity;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraFormHistoryPageViewModel : LocationViewModelBase
    {
        private ObservableCollection<FormsRecord> formsList;
        private DelegateCommand refreshCommand;
        private DelegateCommand<object> completeButtonCommand;
        /// <summary>
        /// Null when the page opens without a "FormName" parameter; then the completion warning is
        /// skipped and no GPS position is requested on arrival.
        /// </summary>
        private Models.Forms.Form config;
        private Models.LocationModel _locationModel;
        private IFormsService _formsService;
        private ILocationService _locationService;
        private IPageDialogService _pageDialogService;
        private INavigationService _navigationService;

        public ObservableCollection<FormsRecord> FormsList
        {
            get { return formsList; }
            private set
            {
                // RefreshList always assigns a new collection, so this equality check never
                // suppresses a refresh; the bound list is replaced wholesale each time.
                if (Equals(formsList, value)) return;
                formsList = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand RefreshCommand
        {
            get { return refreshCommand; }
            set
            {
                if (Equals(refreshCommand, value))
                    return;
                refreshCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand<object> CompleteButtonCommand
        {
            get { return completeButtonCommand; }
            set
            {
                if (Equals(completeButtonCommand, value))
                    return;
                completeButtonCommand = value;
                OnPropertyChanged();
            }
        }

        private Models.Forms.Form Config
        {
            get { return config; }
            set
            {
                if (Equals(config, value)) return;
                config = value;
                OnPropertyChanged();
            }
        }

        public Models.LocationModel locationModel
        {
            get { return _locationModel; }
            set
            {
                if (Equals(_locationModel, value)) return;
                _locationModel = value;
                OnPropertyChanged();
            }
        }

        public SyteTraFormHistoryPageViewModel(
            IFormsService formsService, ILocationService locationService, IConfigService configService,
            IEventAggregator eventAggregator, IPageDialogService pageDialogService,
            INavigationService navigationService) 
            : base(configService, eventAggregator)
        {
            _formsService = formsService;
            _locationService = locationService;
            _pageDialogService = pageDialogService;
            _navigationService = navigationService;

            RefreshCommand = new DelegateCommand(OnRefreshCommand);
            CompleteButtonCommand = new DelegateCommand<object>(OnCompleteButtonCommand);
            FullPageMessageButtonCommand = new DelegateCommand(OnFullPageMessageOkCommand);

            // A fix with a zero latitude or longitude is ignored, so such a reading cannot
            // overwrite the last usable position.
            MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", (sender, args) =>
            {
                try
                {
                    if (args.Latitude != 0 && args.Longitude != 0)
                        CurrentPosition = args;
                }
                catch (Exception)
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
        }

        private async void OnFullPageMessageOkCommand()
        {
            ShowingFullPageMessage = false;
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Commands need a void handler, so this wraps DoComplete and awaits it; an exception
        /// thrown there is not caught here.
        /// </summary>
        private async void OnCompleteButtonCommand(object obj)
        {
            await DoComplete(obj);
        }

        private async Task DoComplete(object obj)
        {
            // A command parameter that is not a FormsRecord, including null, makes the method do
            // nothing.
            var formsRecord = obj as FormsRecord;

            if (formsRecord != null)
            {
                if (Config != null && Config.ShowCompleteButtonWarning)
                {
                    if (!(await _pageDialogService.DisplayAlertAsync(Config.CompleteButtonWarningTitle, Config.CompleteButtonWarningText, Config.CompleteButtonWarningAcceptButtonText, Config.CompleteButtonWarningCancelButtonText)))
                    {
                        // When the user cancels the warning the record is left untouched; if the
                        // cancel caption is exactly "BACK", the page also navigates back.
                        if (Config.CompleteButtonWarningCancelButtonText == "BACK")
                            await _navigationService.GoBackAsync();

                        return;
                    }
                }

                UserDialogs.Instance.ShowLoading("Processing...");
                // The record is saved locally before sending, so completion is kept even if the
                // send fails; CompleteSentDate is set and saved a second time only on ErrorCode 0.
                formsRecord.Completed = true;
                formsRecord.CompleteDate = DateTime.Now;
                formsRecord.CompleteLatitude = CurrentPosition.Latitude;
                formsRecord.CompleteLongitude = CurrentPosition.Longitude;
                await _formsService.AddOrUpdate(formsRecord);
                dynamic result = await _formsService.SendComplete(formsRecord);
                if (result != null)
                {
                    // ErrorCode 0 means success. -999 shows the not-sent warning, and any
                    // other code shows the failed warning.
                    if (result.ErrorCode == 0)
                    {
                        formsRecord.CompleteSentDate = DateTime.Now;
                        await _formsService.AddOrUpdate(formsRecord);
                    }
                    else if (result.ErrorCode == -999)
                        await _pageDialogService.DisplayAlertAsync(Config?.CompleteNotSentWarningTitle, Config?.CompleteNotSentWarningText, "OK");
                    else
                        await _pageDialogService.DisplayAlertAsync(Config?.CompleteFailedWarningTitle, Config?.CompleteFailedWarningText, "OK");
                }

                // Runs whatever the send returned, so the list is rebuilt and the loading dialog
                // hidden even on a failed send; a null result shows no alert.
                RefreshList();
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Any non-null selection is stored, announced, then at once reset to null through the
        /// setter, so no row stays highlighted and tapping the same row again still raises a
        /// change.
        /// </summary>
        public FormsRecord SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                OnPropertyChanged();

                if (value == null) return;

                SelectedItem = null;
            }
        }

        private FormsRecord _selectedItem;

        private async void OnRefreshCommand()
        {
            // Sending needs a connection; the work runs on a thread-pool task and this awaits it.
            if (CrossConnectivity.Current.IsConnected)
                await Task.Run(() => ProcessUnsent());
            else
                await _pageDialogService.DisplayAlertAsync("No Internet Service","You must have internet service in order to send forms", "OK");
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Unsent forms are processed before any location work, so the GPS lookup waits for the
            // sends to finish; unlike the refresh command, no connectivity check is made here.
            await Task.Run(() => ProcessUnsent());

            if (Config != null && Config.CaptureGPSLocationCreate)
            {
                locationModel = new Models.LocationModel();

                // On Android with location services off, an error is shown and no position is
                // read.
                if (Device.RuntimePlatform == Device.Android && !_locationService.IsLocationEnabled)
                {
                    ShowLocationServiceErrorMessage();
                    return;
                }

                // Both permission and enabled location are required; otherwise CurrentPosition
                // keeps any value supplied by the location messages.
                if (await GetLocationPermission() && GetLocationEnabled())
                {
                    await locationModel.GetLocation();
                    CurrentPosition = locationModel.Location;
                }
            }
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // The form name is used as a key into the configured forms list, and that form's
            // history title becomes the page title.
            if (parameters != null && parameters.ContainsKey("FormName"))
            {
                var formName = parameters["FormName"]?.ToString();
                Config = _configService.Config.FormsData.FormsList[formName];
                PageTitle = Config.HistoryPageTitle;
            }
            else
                PageTitle = "Form History";

            // Filled here before OnNavigatedTo sends offline forms, so stored records show at once
            // and the list is rebuilt after processing.
            RefreshList();
        }

        private void RefreshList()
        {
                try
                {
                    // Any exception while reading or ordering records is swallowed, leaving the
                    // previous list on screen.
                    FormsList = new ObservableCollection<FormsRecord>(_formsService.Records.OrderByDescending(y => y.CreateDate));
                }
                catch (Exception)
                { }
        }

        /// <summary>
        /// Called through Task.Run, so RefreshList assigns FormsList from a background thread.
        /// </summary>
        private void ProcessUnsent()
        {
            _formsService.ProcessOfflineForms();
            RefreshList();
        }
    }
}
