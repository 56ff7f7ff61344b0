/*
 * Backs a page that lists the limited entry/quota permits stored for one customer. Navigation
 * supplies a customer id in OnNavigatedTo, and that id selects the matching StoredPermit from the
 * permit service, which fills Permits and HasPermits. The options action sheet either syncs
 * permits through the service, but only when a connection is reported, or turns on name editing.
 * Saving the name and a successful sync both publish RefreshPermitsEvent, and this view model
 * subscribes to that event to reload from the service. Tapping a list item clears the selection
 * and opens the award list page with the customer and permit type ids.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Events;
using Microsoft.Practices.Unity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.Connectivity;
using Acr.UserDialogs;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraPermitListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Source tag passed with both Track calls here, so this page's log entries can be grouped.
        /// </summary>
        protected const string LOG_SOURCE = "PERMIT_LIST";

        #region -----     Fields     -----

        private string _pageBackgroundImage;
        private Color _pageBackgroundFilter;
        private IPermitService _permitService;
        private INotificationService _notificationService;

        private ILogService _logService;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        /// <summary>
        /// Public field rather than a bindable property, so it raises no change notification. It
        /// hides the full-page message and then goes back one page.
        /// </summary>
        public DelegateCommand TlsButtonCommand;
        /// <summary>
        /// Only hides the full-page message. SyncPermits builds its own command of the same form
        /// instead of reusing this one.
        /// </summary>
        public DelegateCommand NoConnectivityCommand;

        #endregion

        #region -----     Bindable Properties     -----


        public string PageBackgroundImage
        {
            get { return _pageBackgroundImage; }
            private set
            {
                // Compared ignoring case under the current culture, so a value that differs only
                // in case is not stored and raises no change.
                if (String.Equals(_pageBackgroundImage, value, StringComparison.CurrentCultureIgnoreCase)) return;
                _pageBackgroundImage = value;
                OnPropertyChanged();
            }
        }

        public Color PageBackgroundFilter
        {
            get { return _pageBackgroundFilter; }
            set
            {
                if (_pageBackgroundFilter == value) return;
                _pageBackgroundFilter = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _optionsCommand;
        public DelegateCommand OptionsCommand
        {
            get
            {
                return this._optionsCommand;
            }
            set
            {
                if (object.Equals(this._optionsCommand, value))
                {
                    return;
                }

                this._optionsCommand = value;
                this.OnPropertyChanged();
            }
        }

        private DelegateCommand _saveNameCommand;

        public DelegateCommand SaveNameCommand
        {
            get
            {
                return this._saveNameCommand;
            }
            set
            {
                if (object.Equals(this._saveNameCommand, value))
                {
                    return;
                }

                this._saveNameCommand = value;
                this.OnPropertyChanged();
            }
        }

        private DelegateCommand _syncPermitsCommand;
        public DelegateCommand SyncPermitsCommand
        {
            get
            {
                return this._syncPermitsCommand;
            }
            set
            {
                if (object.Equals(this._syncPermitsCommand, value))
                {
                    return;
                }

                this._syncPermitsCommand = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// True while the holder name is being edited. The options sheet sets it, and
        /// SaveNameCommand clears it.
        /// </summary>
        private bool _isChangingName;

        public bool IsChangingName
        {
            get
            {
                return this._isChangingName;
            }
            set
            {
                if (this._isChangingName == value)
                {
                    return;
                }

                this._isChangingName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Plain field taken from the "customerId" navigation parameter. It selects the stored
        /// permit, is sent to the sync call and is passed on when navigating. It stays 0 until
        /// navigation supplies it.
        /// </summary>
        public int CustomerId;

        private bool _hasPermits;

        public bool HasPermits
        {
            get
            {
                return this._hasPermits;
            }
            set
            {
                if (this._hasPermits == value)
                {
                    return;
                }

                this._hasPermits = value;
                this.OnPropertyChanged();
            }
        }

        private StoredPermit _storedPermit;

        /// <summary>
        /// First stored record whose CustomerId matches. Name editing changes this object, and
        /// SaveNameCommand writes it back through UpdateStoredPermit.
        /// </summary>
        public StoredPermit StoredPermit
        {
            get
            {
                return this._storedPermit;
            }
            set
            {
                if (object.Equals(this._storedPermit, value))
                {
                    return;
                }

                this._storedPermit = value;
                this.OnPropertyChanged();
            }
        }

        private ObservableCollection<PermitInfo> _permits;

        public ObservableCollection<PermitInfo> Permits
        {
            get
            {
                return this._permits;
            }
            set
            {
                if (object.Equals(this._permits, value))
                {
                    return;
                }

                this._permits = value;
                this.OnPropertyChanged();
            }
        }
        #endregion

        #region -----     Constructor     -----
        public SyteTraPermitListPageViewModel(IPermitService permitService, INotificationService notificationService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            this._permitService = permitService;
            this._notificationService = notificationService;
            this._logService = logService;
            this._navigationService = navigationService;
            this._dialogService = dialogService;


            // Joins the app name, "Resources" and the value of the MyLicensesPageBackgroundImage
            // resource with dots. For example, an app name "App" and a value "bg.png" give
            // "App.Resources.bg.png".
            PageBackgroundImage = $"{CoreApp.AppName}.Resources.{CoreApp.App.Resources["MyLicensesPageBackgroundImage"]}";
            this._logService.Track(LOG_SOURCE, " Page");

            this.TlsButtonCommand = new DelegateCommand(async () => {
                this.ShowingFullPageMessage = false;
                await this._navigationService.GoBackAsync();
            });

            this.NoConnectivityCommand = new DelegateCommand(() =>
            {
                this.ShowingFullPageMessage = false;
            });

            this.OptionsCommand = new DelegateCommand(this.OnOptionsCommand);
            this.SaveNameCommand = new DelegateCommand(this.OnSaveNameCommand);

            this.SyncPermitsCommand = new DelegateCommand(this.OnSyncPermits);

            PageTitle = "Limited Entry/Quota Permits";

            // The reload runs on a thread-pool task, so the property changes made by
            // GetStoredPermits are raised off the main thread. This view model publishes this same
            // event after saving and after syncing, so both actions also trigger a reload here.
            this._eventAggregator.GetEvent<RefreshPermitsEvent>().Subscribe(() =>
            {
                Task.Run(async () => {
                    await this.GetStoredPermits();
                });
            });

        }


        #endregion

        #region -----     Command Handlers     -----

        /// <summary>
        /// Edit mode ends before the update is awaited. Publishing afterwards makes every
        /// subscriber, including this view model, reload the stored permits.
        /// </summary>
        private async void OnSaveNameCommand()
        {
            this.IsChangingName = false;
            await this._permitService.UpdateStoredPermit(this.StoredPermit);
            this._eventAggregator.GetEvent<RefreshPermitsEvent>().Publish();
        }

        private async void OnSyncPermits() {
            await this.SyncPermits();
        }

        /// <summary>
        /// Shared by the toolbar command and the options sheet. When offline it shows a full-page
        /// message with a dismiss command and returns before any loading indicator appears.
        /// </summary>
        private async Task SyncPermits() {

            var status = CrossConnectivity.Current.IsConnected;
            if (!status)
            {
                this.FullPageMessageTitle = "No Internet Connection";
                this.FullPageMessageText = "Sorry, this feature requires an internet connection.";
                this.FullPageMessageButtonText = "OK";
                this.FullPageMessageButtonCommand = new DelegateCommand(() =>
                {
                    this.ShowingFullPageMessage = false;
                });

                this.ShowingFullPageMessage = true;
                return;
            }

            // Hidden in the finally block below, so the indicator goes away on success and on
            // failure alike.
            UserDialogs.Instance.ShowLoading("Syncing Permits...");

            try
            {
                await this._permitService.SyncCustomerPermits(this.CustomerId);

                await this.GetStoredPermits();
            }
            catch (Exception ex)
            {
                this._logService.Track(LOG_SOURCE, $" Sync Permits error: {ex.Message}");
                // On failure only the exception message is logged. This return skips the refresh
                // publish, though the finally block still runs first.
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }

            // Reached only after the sync and the direct reload both succeed. Because the
            // subscription reloads again, a successful sync loads the list twice.
            this._eventAggregator.GetEvent<RefreshPermitsEvent>().Publish();

        }

        private async void OnOptionsCommand()
        {
            // The chosen button's text is compared with the literal labels below, so a renamed
            // label must be changed in both places. Passing null for the destruction button shows
            // none, and choosing Cancel matches neither branch.
            var result = await this._dialogService.DisplayActionSheetAsync("Select an Option", "Cancel", null, "Sync Permits", "Change Permit Holder Name");

            if (result == "Sync Permits") {
                await this.SyncPermits();
            }

            if (result == "Change Permit Holder Name") {
                this.IsChangingName = true;
            }
        }
        #endregion

        private PermitInfo _selectedItem;
        public PermitInfo SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            // For a non-null value, the setter stores it and notifies, then sets itself to null.
            // That nested call stores null, notifies and stops at the null check. The list
            // selection is therefore cleared, the same item can be tapped again, and navigation
            // uses the captured value.
            set
            {
                if (object.Equals(this._selectedItem, value))
                {
                    return;
                }

                this._selectedItem = value;
                this.OnPropertyChanged();

                // Ignore null values
                if (this._selectedItem == null)
                    return;

                this.SelectedItem = null;
                Task.Run(async () => await this.NavigateToItem(value));
            }
        }

        /// <summary>
        /// Runs off the main thread because the selection setter starts it with Task.Run, so the
        /// navigation call is queued with BeginInvokeOnMainThread. The awaited task finishes once
        /// the callback is queued, not when navigation completes.
        /// </summary>
        private async Task NavigateToItem(PermitInfo permit)
        {
            var p = new NavigationParameters();
            p.Add("customerId", this.CustomerId);
            p.Add("permitTypeId", permit.PermitTypeId);
            await Task.Run(() => {
                Device.BeginInvokeOnMainThread(async () => {
                    await this._navigationService.NavigateAsync("SyteTraPermitAwardListPage", p, false);
                });
            });
            
        }

        /// <summary>
        /// Nothing inside is awaited, so the method completes synchronously. If no record matches
        /// the customer, Permits and HasPermits keep their earlier values. A matching record with
        /// an empty list gives an empty Permits and HasPermits false.
        /// </summary>
        private async Task GetStoredPermits()
        {
            this.StoredPermit = this._permitService.Permits.FirstOrDefault(x => x.CustomerId == this.CustomerId);
            if (this.StoredPermit != null)
            {
                this.Permits = new ObservableCollection<PermitInfo>(this.StoredPermit.Permits);
                this.HasPermits = this.Permits.Any();
            }
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Set our background color
            var backgroundFilter = this._configService.Config.LicensingConfig.BackgroundFilter;
            // Applied only for a non-blank config value, so otherwise the filter keeps its default
            // Color. Color.FromHex parses strings such as "#80000000", where the first pair is
            // alpha.
            if (!String.IsNullOrWhiteSpace(backgroundFilter))
            {
                PageBackgroundFilter = Color.FromHex(backgroundFilter);
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without a customerId parameter nothing is loaded and the list stays as it was. The
            // cast expects a boxed int and throws for any other type.
            if (parameters.ContainsKey("customerId"))
            {
                this.CustomerId = (int)parameters["customerId"];
                await this.GetStoredPermits();
            }
        }

    }
}
