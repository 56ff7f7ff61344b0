/*
 * Drives the welcome page: it applies the page config and an optional background tint, offers
 * guest and licensing navigation, and puts a test-mode switch behind repeated taps on the version
 * label. A ninth tap either turns test mode off at once or, when it is off, shows a code entry,
 * and submitting the matching code turns it on. Both changes persist the flag through
 * CrossSettings, update the config service and go back with a "ModeCanged" parameter. The
 * constructor starts page setup without awaiting it, so the maintenance redirect can still be
 * pending when construction ends.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using Prism.Events;
using Plugin.Connectivity;
using Plugin.Settings;
using SyteTra.Core.Utilities;
using SyteTra.Core.Models;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;

namespace SyteTra.Core.ViewModels
{
	public class SyteTraWelcomePageViewModel : ViewModelBase
	{
		private IFormsService _formsService;
		private ILogService _logService;
		private INavigationService _navigationService;
		private IPageDialogService _pageDialogService;
		private string LOG_SOURCE = "WelcomePage";
		private PageConfig _config;
		public PageConfig Config
		{
			get { return _config; }
			private set
			{
				if (Equals(_config, value))
					return;
				_config = value;
				OnPropertyChanged();
			}
		}
		private Config _appConfig;
		public Config AppConfig
		{
			get { return _appConfig; }
			private set
			{
				if (Equals(_appConfig, value))
					return;
				_appConfig = value;
				OnPropertyChanged();
			}
		}

		private string _versionString;
		public string VersionString
		{
			get { return _versionString; }
			private set
			{
				if (string.Equals(_versionString, value))
					return;

				_versionString = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Counts version taps; reset to zero when the ninth tap triggers the mode switch.
		/// </summary>
		private int _versionTapCount;

		/// <summary>
		/// Within this class it is only cleared, after each code submission.
		/// </summary>
		private bool _isShowing;
		public bool IsShowing
		{
			get { return _isShowing; }
			set
			{
				if (_isShowing == value)
					return;
				_isShowing = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// True while the code entry should be visible; set by the ninth version tap when test mode
		/// is off and cleared after each submission.
		/// </summary>
		private bool _gettingSecretCode;
		public bool GettingSecretCode
		{
			get { return _gettingSecretCode; }
			set
			{
				if (_gettingSecretCode == value)
					return;
				_gettingSecretCode = value;
				OnPropertyChanged();
			}
		}
		private string _secretCodeText;
		public string SecretCodeText
		{
			get { return _secretCodeText; }
			set
			{
				if (string.Equals(_secretCodeText, value))
					return;

				_secretCodeText = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _goToHomePageCommand;
		public DelegateCommand GoToHomePageCommand
		{
			get { return _goToHomePageCommand; }
			set
			{
				if (Equals(_goToHomePageCommand, value))
					return;
				_goToHomePageCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _goToLicnesePageCommand;
		public DelegateCommand GoToLicnesePageCommand
		{
			get { return _goToLicnesePageCommand; }
			set
			{
				if (Equals(_goToLicnesePageCommand, value))
					return;
				_goToLicnesePageCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _versionTappedCommand;
		public DelegateCommand VersionTappedCommand
		{
			get { return _versionTappedCommand; }
			private set
			{
				if (Equals(_versionTappedCommand, value))
					return;

				_versionTappedCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _secretButtonCommand;
		public DelegateCommand SecretButtonCommand
		{
			get { return _secretButtonCommand; }
			private set
			{
				if (Equals(_secretButtonCommand, value))
					return;

				_secretButtonCommand = value;
				OnPropertyChanged();
			}
		}

		private Color _pageBackgroundFilter;
		public Color PageBackgroundFilter
		{
			get { return _pageBackgroundFilter; }
			set
			{
				if (_pageBackgroundFilter == value)
					return;
				_pageBackgroundFilter = value;
				OnPropertyChanged();
			}
		}

		public SyteTraWelcomePageViewModel(IPageDialogService pageDialogService, IFormsService formsService, ILogService logService, IEventAggregator eventAggregator, IConfigService configService, INavigationService navigationService, IVersionService versionService) : base(configService, eventAggregator)
		{
			_formsService = formsService;
			_logService = logService;
			_navigationService = navigationService;
			_pageDialogService = pageDialogService;

			// Not awaited: the constructor carries on while any maintenance navigation is still
			// running.
			SetupPageAsync();

			AppConfig = _configService.GetLocalConfiguration();
			VersionString = versionService.GetAppVersion();

			GoToHomePageCommand = new DelegateCommand(GoToHomePage);
            GoToLicnesePageCommand = new DelegateCommand(GoToLicensesPage);
			VersionTappedCommand = new DelegateCommand(OnVersionTapped);
			SecretButtonCommand = new DelegateCommand(OnSecretButton);

            _logService.LogDebug(LOG_SOURCE, "WelcomePage Created (Log)");
		}

		public async Task SetupPageAsync()
		{
			Config = _configService.Config.GetPageConfig("WelcomePage");
			if (_configService.Config.ShowMaintenanceWindow)
				await _navigationService.NavigateAsync("SyteTraMaintenance");
			var backgroundFilterColor = _configService.Config.LicensingConfig.BackgroundFilter;
			// A blank or missing value leaves the filter at its default Color; otherwise the text
			// must be a hex color string that Color.FromHex accepts.
			if (!string.IsNullOrWhiteSpace(backgroundFilterColor))
				PageBackgroundFilter = Color.FromHex(backgroundFilterColor);
		}

        public void GoToHomePage()
        {
            // Record that the user is continuing as a Guest, if "Home" gets hit, a registered
            // user should be signed in already, so the login page should not be displayed.
            CrossSettings.Current.AddOrUpdateValue("ContinueAsGuest", true);
            _navigationService.GoBackAsync();
        }
        public void GoToLicensesPage()
        {
            // Record that the user is continuing as a Guest.
            CrossSettings.Current.AddOrUpdateValue("ContinueAsGuest", true);
            NavigationParameters navParam = new NavigationParameters();
            navParam.Add("from", "Home");
            var licensing = AppConfig.DashboardData[0];
            // The leading slash makes this an absolute Prism navigation that rebuilds the stack
            // through the home page to the first dashboard entry's link, so DashboardData must
            // hold at least one item.
            _navigationService.NavigateAsync("/MainMasterDetail/MainNavigationPage/SyteTraHomePage/" + licensing.Link, navParam);
        }
        /// <summary>
        /// Async void wrapper lets the DelegateCommand, which takes a plain Action, start the
        /// awaited tap logic.
        /// </summary>
        private async void OnVersionTapped()
        {
            await DoVersionTapped();
        }
        private async Task DoVersionTapped()
		{
			_versionTapCount++;
			// Greater than 8 means the switch fires on the ninth tap; the counter is reset before
			// the connectivity check, so an offline attempt costs nine more taps.
			if (_versionTapCount > 8)
			{
				_versionTapCount = 0;
				if (!CrossConnectivity.Current.IsConnected)
				{
					await _pageDialogService.DisplayAlertAsync("Test Mode Switch", "Unable to switch modes without internet access", "OK");
					return;
				}
				// Leaving test mode needs no code: the setting and the service flag are both
				// cleared and the page goes back with the mode-change parameter.
				if (_configService.TestMode)
				{
					CrossSettings.Current.AddOrUpdateValue("TestMode", false);
					_configService.TestMode = false;
					NavigationParameters navParam = new NavigationParameters();
					navParam.Add("ModeCanged", "true");
					await _navigationService.GoBackAsync(navParam);
				}
				else
					GettingSecretCode = true;
			}
		}

		private async void OnSecretButton()
		{
			await DoSecretButton();
		}
		private async Task DoSecretButton()
		{
			// The expected code is four digits: the current month doubled and the current day
			// doubled, each padded to two digits by the "00" format.
			var compareTo = string.Format("{0}{1}", (DateTime.Now.Month * 2).ToString("00"), (DateTime.Now.Day * 2).ToString("00"));
			if (SecretCodeText == compareTo)
			{
				// The setting and the service flag are written only when the setting is not
				// already on, but navigating back happens on every match.
				if (!CrossSettings.Current.GetValueOrDefault("TestMode", false))
				{
					CrossSettings.Current.AddOrUpdateValue("TestMode", true);
					_configService.TestMode = true;
				}
				NavigationParameters navParam = new NavigationParameters();
				navParam.Add("ModeCanged", "true");
				await _navigationService.GoBackAsync(navParam);
			}
			// Runs on both a match and a mismatch, so a wrong code closes the entry and the
			// version must be tapped again to retry.
			SecretCodeText = "";
			GettingSecretCode = false;
			IsShowing = false;
		}
	}
}
