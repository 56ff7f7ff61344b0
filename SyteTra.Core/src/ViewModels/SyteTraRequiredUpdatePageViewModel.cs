/*
 * Prepares the page shown when an app update is required. The constructor reads the
 * "UpdateRequiredPage" page config, picks the store link for the current platform and applies the
 * licensing background filter, all once. The update button is shown only when iOS or Android has a
 * non-empty link configured. On any other platform, or with empty links, ShowUpdateButton stays
 * false and UpdateURL stays null. UpdateNowCommand opens UpdateURL through the device's URI
 * handler.
 */
using System;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Prism.Commands;
using Prism.Events;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraRequiredUpdatePageViewModel : ViewModelBase
    {
        private bool _showUpdateButton;
        private string _updateURL;
        private PageConfig _config;
        private DelegateCommand _updateNowCommand;
        private Color _pageBackgroundFilter;
        private IFormsService _formsService;
        private ILogService _logService;

        public bool ShowUpdateButton
        {
            get { return _showUpdateButton; }
            set
            {
                if (_showUpdateButton == value)
                    return;
                _showUpdateButton = value;
                OnPropertyChanged(nameof(ShowUpdateButton));
            }
        }

        public string UpdateURL
        {
            get { return _updateURL; }
            set
            {
                if (string.Equals(_updateURL, value, StringComparison.Ordinal))
                    return;
                _updateURL = value;
                OnPropertyChanged(nameof(UpdateURL));
            }
        }

        public PageConfig Config
        {
            get { return _config; }
            private set
            {
                if (Equals(_config, value))
                    return;
                _config = value;
                OnPropertyChanged(nameof(Config));
            }
        }

        public DelegateCommand UpdateNowCommand
        {
            get { return _updateNowCommand; }
            set
            {
                if (Equals(_updateNowCommand, value))
                    return;
                _updateNowCommand = value;
                OnPropertyChanged(nameof(UpdateNowCommand));
            }
        }

        public Color PageBackgroundFilter
        {
            get { return _pageBackgroundFilter; }
            set
            {
                if (_pageBackgroundFilter == value)
                    return;
                _pageBackgroundFilter = value;
                OnPropertyChanged(nameof(PageBackgroundFilter));
            }
        }

        /// <summary>
        /// Instance field rather than const; it is passed as the log source to LogDebug.
        /// </summary>
        private string LOG_SOURCE = "RequiredUpdatePage";

        public SyteTraRequiredUpdatePageViewModel(IFormsService formsService, IConfigService configService, ILogService logService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            _formsService = formsService;
            _logService = logService;
            // SetupPage runs before the command is created. OnUpdateNow reads UpdateURL when it
            // executes, not when the command is built.
            SetupPage();
            UpdateNowCommand = new DelegateCommand(OnUpdateNow);
            _logService.LogDebug(LOG_SOURCE, "RequiredUpdatePage Created (Log)", (Exception)null);
        }

        private void OnUpdateNow()
        {
            // new Uri throws when UpdateURL is null or not a valid absolute URI. It is null
            // whenever SetupPage set no link.
            Device.OpenUri(new Uri(UpdateURL));
        }

        private void SetupPage()
        {
            // Assigned through the private setter, so PropertyChanged fires only if the looked-up
            // config differs from the current one.
            this.Config = _configService.Config.GetPageConfig("UpdateRequiredPage");

            // Exact string match on the platform name. A platform with an empty link falls through
            // without setting ShowUpdateButton or UpdateURL.
            if (Device.RuntimePlatform == "iOS" && !string.IsNullOrEmpty(_configService.Config.AppStoreLinkiOS))
            {
                ShowUpdateButton = true;
                UpdateURL = _configService.Config.AppStoreLinkiOS;
            }
            else if (Device.RuntimePlatform == "Android" && !string.IsNullOrEmpty(_configService.Config.AppStoreLinkAndroid))
            {
                ShowUpdateButton = true;
                UpdateURL = _configService.Config.AppStoreLinkAndroid;
            }

            // Same rule as the permit list page: a hex filter is applied only when the config
            // value is non-blank.
            string backgroundFilter = _configService.Config.LicensingConfig.BackgroundFilter;
            if (!string.IsNullOrWhiteSpace(backgroundFilter))
            {
                PageBackgroundFilter = Color.FromHex(backgroundFilter);
            }
        }
    }
}
