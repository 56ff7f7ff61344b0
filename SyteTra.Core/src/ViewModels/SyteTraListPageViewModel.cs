/*
 * Runs a configurable list page: on navigation it takes a page key, loads that page's config, and
 * exposes the items, button bar, tab bar and floating action button for binding. Taps on list
 * items and button-bar buttons lead to one routine, NavigateToListItem, which picks an action from
 * the item's fields, in a fixed order. It can open an external URI, run a registered app action,
 * open a platform-specific social link or do in-app navigation. The button-bar subscription is
 * added when the page is shown and removed when it is left. The home page also checks for a config
 * update and for a required app update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Device = Xamarin.Forms.Device;
using System.Reflection;
using Acr.UserDialogs;
using SyteTra.Core.Models;
using Prism.Commands;
using Xamarin.Forms;
using Newtonsoft.Json;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Events;
using SyteTra.Core.Enums;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// The page key is held in the key field between OnNavigatingTo and any later RefreshConfig, so
    /// SetupPage always reloads the same page's config.
    /// </summary>
    public class SyteTraListPageViewModel : ViewModelBase
    {
        private string key;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILogService _logService;
        private INotificationService _notificationService;
        #region [PROPS]

        private PageConfig _config;
        private List<ListPageItem> _buttonBarData;
        private List<TabBarItem> _tabBarData;
        private ObservableCollection<ListPageItem> _itemList;
        private string _backgroundImage;
        private DelegateCommand _fabCommand;

        #endregion

        #region [PUBLIC PROPS]

        public PageConfig Config
        {
            get => _config;
            private set
            {
                if (Equals(_config, value))
                    return;
                _config = value; OnPropertyChanged();
            }
        }

        public List<ListPageItem> ButtonBarData
        {
            get => _buttonBarData;
            set
            {
                if (Equals(_buttonBarData, value))
                    return;
                _buttonBarData = value; OnPropertyChanged();
            }
        }

        public List<TabBarItem> TabBarData
        {
            get => _tabBarData;
            set
            {
                if (Equals(_tabBarData, value))
                    return;
                _tabBarData = value; OnPropertyChanged();
            }
        }

        public ObservableCollection<ListPageItem> ItemList
        {
            get => _itemList;
            private set
            {
                if (Equals(_itemList, value))
                    return;
                _itemList = value; OnPropertyChanged();
            }
        }
                
        public string BackgroundImage
        {
            get => _backgroundImage;
            set
            {
                // The comparison ignores case, so a value that differs only in letter case raises
                // no change notification.
                if (string.Equals(_backgroundImage, value, StringComparison.CurrentCultureIgnoreCase)) return;
                _backgroundImage = value; OnPropertyChanged();
            }
        }

        #endregion

        #region [CLASS LOGGING]
        /// <summary>
        /// Starts as a fixed label and is replaced by the upper-cased page key on navigation; for
        /// example, "HomeListPage" gives "HOMELISTPAGE".
        /// </summary>
        private string LOG_SOURCE = "LIST_PAGE";
        #endregion


        public SyteTraListPageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator, INotificationService notificationService) 
            : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
            _logService = logService;
            _notificationService = notificationService;
            FABCommand = new DelegateCommand(OnFABCommand);

            // This first subscription is live before the page is shown; OnNavigatedTo removes and
            // re-adds it so exactly one stays active.
            _eventAggregator.GetEvent<ButtonBarButtonEvent>().Subscribe(OnButtonBarButtonEvent);
        }

      
        #region [COMMANDS]

        #region [FAB COMMAND]

        private async void OnFABCommand()
        {
            await ExecuteFABCommand();
        }

        private async Task ExecuteFABCommand()
        {
            // A blank or whitespace FABLink makes the button do nothing; FABModal decides whether
            // the target page is pushed modally.
            if (!string.IsNullOrWhiteSpace(Config.FABLink))
            {
                await _navigationService.NavigateAsync(Config.FABLink, null, useModalNavigation:Config.FABModal);
            }

        }

        #endregion

        #region [FOOTER BUTTON COMMAND]

        private async void OnButtonBarButtonEvent(object obj)
        {
            if (obj is ListPageItem item)
                await NavigateToListItem(item);
        }
        #endregion

        #region [ITEM SELECT COMMAND]

        private async Task NavigateToListItem(ListPageItem item)
            {
                // The branches are tried in order and only the first match runs, so an OpenUri
                // item never reaches the FUNC, SOCIAL or name checks below it.
                if (item.Type == SyteTraPageType.OpenUri)
                    Device.BeginInvokeOnMainThread(() => Device.OpenUri(new Uri(_configService.Config.GetUrl(item.Link))));
            else if (item.TargetType == "FUNC" && CoreApp.ItemActions.ContainsKey(item.Text))
            {
                // The action is looked up by the item's Text, not its Link. Awaiting Task.Run only
                // waits until the work has been posted to the main thread, not until the action
                // itself finishes.
                await Task.Run(() => Device.BeginInvokeOnMainThread(async () => await CoreApp.ItemActions[item.Text].Invoke(_navigationService, null)));
            }
            else if (item.TargetType == "SOCIAL")
                {
                    var link = _configService.Config.GetUrl(item.Link);
                    // Every platform other than Android uses the _IOS key; for Link "FB" on
                    // Android the app link is read from "FB_ANDROID" and the web link from "FB".
                    var platformSuffix = Device.RuntimePlatform == "Android" ? "_ANDROID" : "_IOS";
                    var osLink = _configService.Config.GetUrl(item.Link + platformSuffix);
                    // When there is no platform link, nothing opens at all, not even the web link.
                    if (string.IsNullOrWhiteSpace(osLink))
                        return;


                    Device.BeginInvokeOnMainThread(() =>
                        {

                            try
                            {
                                Device.OpenUri(new Uri(osLink));
                            }
                            catch (Exception)
                            {
                                // The web link is opened only when the app link threw.
                                Device.OpenUri(new Uri(link));
                            }
                        }
                    );
                }
                else if (item.Name.ToLower() == "wildlife management area brochures")
                {
                    var url = _configService.Config.GetUrl("HUNT_WMA_BROCHURES");
                    Device.BeginInvokeOnMainThread(() =>
                        Device.OpenUri(new Uri(url)));
                }
                else if (item.Name.ToLower() == "hunting atlas")
                {
                    if (await UserDialogs.Instance.ConfirmAsync("You are leaving the Outdoors IA app", "Alert", "Ok", "Cancel"))
                    {
                        var url = _configService.Config.GetUrl("HUNT_FIND");
                        Device.BeginInvokeOnMainThread(() =>
                            Device.OpenUri(new Uri(url)));
                    }
                }
                else if (item.OpeninBrowser)
                {
                    // The link is split on "=" and only the second piece is used as a page key;
                    // for "page?chapter=Fish" the key is "Fish", and a link without "=" opens
                    // nothing.
                    var nameData = item.Link.Split(new[] {"="}, StringSplitOptions.None);
                    if (nameData.Length > 1)
                    {
                        var chapter = nameData[1];
                        // The browser URL comes from the target page's PageLink resolved through
                        // the URL table, not from the item's own link.
                        var pageLink = _configService.Config.GetPageConfig(chapter).PageLink;
                        var url = _configService.Config.GetUrl($"{pageLink}");
                        Device.BeginInvokeOnMainThread(() =>
                            Device.OpenUri(new Uri(url)));
                    }
                }
                else
                {
                    await Task.Run(() => Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                // The current page title is passed as "from" so the target page
                                // can tell where it was opened from.
                                await _navigationService.NavigateAsync(item.Link, new NavigationParameters {{"from", Config.PageTitle} });
                            }
                            catch
                            {

                            }
                            
                        })
                    );
                }
            }
            #endregion

        #endregion

        #region [PUBLIC METHODS]

        public ListPageItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Setting the item that is already selected does nothing; setting null only clears
                // the selection and raises the change.
                if (Equals(_selectedItem, value))
                    return;

                _selectedItem = value; OnPropertyChanged();
                if (_selectedItem == null)
                    return;

                // Resetting to null re-enters this setter, which stores null, notifies the view
                // and returns at the null check. This clears the highlight so the same row can be
                // tapped again; the captured value still drives navigation.
                SelectedItem = null;
                
                // Navigation runs on a background task, and the setter returns without waiting for
                // it.
                Task.Run(async () => await NavigateToListItem(value));

            }
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // The tab bar is loaded even when no key is passed, so it shows before any page config
            // is set.
            TabBarData = _configService.GetCurrentConfiguration().TabBarData;

            if (parameters.ContainsKey("key"))
            {
                key = (string)parameters["key"];

                if (key == "HomeListPage")
                    ConfigureHomeSettings(parameters);

                SetupPage();
                LOG_SOURCE = key.ToUpper();
                // Config.PageTitle is read after SetupPage has assigned Config from the key.
                _logService.Track(LOG_SOURCE, $"GOListPage: {Config.PageTitle}");
            }
           
        }

        private async void ConfigureHomeSettings(NavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("notification"))
            {
                _eventAggregator?.GetEvent<NotificationReceivedEvent>().Publish(parameters["notification"]);
            }

            // The update check runs after the config refresh, so IsLatestVersion reflects the
            // newest config.
            await _configService.CheckForUpdatedConfig();
            await _notificationService.RegisterDeviceForPastLicenseSyncs();

            if (!_configService.Config.IsLatestVersion)
                await _navigationService.NavigateAsync("SyteTraRequiredUpdatePage");

          
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var buttonBarEvent = _eventAggregator.GetEvent<ButtonBarButtonEvent>();
            // Removing before adding keeps the handler from being registered twice, whether the
            // constructor's subscription is still there or was removed by OnNavigatedFrom.
            buttonBarEvent.Unsubscribe(OnButtonBarButtonEvent);
            buttonBarEvent.Subscribe(OnButtonBarButtonEvent);
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Without this, button-bar events raised while another page is visible would still
            // trigger navigation from this page.
            _eventAggregator.GetEvent<ButtonBarButtonEvent>().Unsubscribe(OnButtonBarButtonEvent);
        }

        #endregion


        private void SetupPage()
        {
            Config = _configService.Config.GetPageConfig(key);
            // The list is copied into a new collection, so the view is given a fresh collection
            // each time the page is set up or refreshed.
            ItemList = new ObservableCollection<ListPageItem>(Config.ListItems);
            ButtonBarData = Config.BarButtons;
            TabBarData = _configService.GetCurrentConfiguration().TabBarData;

            // The flag is only ever set to true here; a page without ActiveTabReplacementPage
            // leaves its current value unchanged.
            if (Config.ActiveTabReplacementPage)
                CoreApp.ShowingReplacementTab = true;
        }

        protected override void RefreshConfig()
        {
            base.RefreshConfig();
            // The base refresh runs first, so SetupPage reads the updated configuration for the
            // stored key.
            SetupPage();
        }

        private ListPageItem _selectedItem;

        /// <summary>
        /// The constructor assigns this once; the setter notifies only when a different command
        /// instance is assigned.
        /// </summary>
        public DelegateCommand FABCommand
        {
            get => _fabCommand;
            set
            {
                if (Equals(_fabCommand, value))
                    return;
                _fabCommand = value; OnPropertyChanged();
            }
        }
    }
}
