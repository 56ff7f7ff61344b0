/*
 * Shared base for page view models: change-notifying properties that pages bind to for titles,
 * busy state, keyboard visibility and a full-page message overlay, plus Prism navigation hooks
 * that derived classes override. The constructor stores the config service and event aggregator,
 * copies the config's TestMode, and subscribes RefreshConfig so TestMode follows later
 * RefreshConfigEvent publications. Keyboard shown and hidden notifications from Forms9Patch's
 * static KeyboardService reach the instance through a proxy that holds it only weakly. The
 * handlers update KeyboardIsVisible and republish the new state on the aggregator. The protected
 * Show...Message helpers fill the overlay properties on the UI thread and then turn
 * ShowingFullPageMessage on.
 */
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// Abstract, so it is used only through derived view models; all three Prism navigation
    /// interfaces are met by empty virtual methods below.
    /// </summary>
    public abstract class ViewModelBase : BindableBase,
        INavigationAware,
        INavigatedAware,
        INavigatingAware
    {
        #region Public Properties
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                // Ordinal comparison treats two nulls as equal but null and the empty string as
                // different, so switching between those two still raises PropertyChanged.
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal)) return;

                _pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public bool HasItems
        {
            get { return _hasItems; }
            set
            {
                // Each setter returns early on an unchanged value, so repeated assignments raise
                // no PropertyChanged; the same pattern repeats through the class.
                if (_hasItems == value) return;

                _hasItems = value;
                OnPropertyChanged(nameof(HasItems));
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;

                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Normally set by the keyboard handlers below. Setting it directly publishes no aggregator
        /// event, and the handlers' guards then compare against that value, so a later matching
        /// keyboard event publishes nothing.
        /// </summary>
        public bool KeyboardIsVisible
        {
            get { return _keyboardIsVisible; }
            set
            {
                if (_keyboardIsVisible == value) return;

                _keyboardIsVisible = value;
                OnPropertyChanged(nameof(KeyboardIsVisible));
            }
        }

        public string FullPageMessageTitle
        {
            get { return _fullPageMessageTitle; }
            set
            {
                if (string.Equals(_fullPageMessageTitle, value, StringComparison.Ordinal)) return;

                _fullPageMessageTitle = value;
                OnPropertyChanged(nameof(FullPageMessageTitle));
            }
        }

        public string FullPageMessageText
        {
            get { return _fullPageMessageText; }
            set
            {
                if (string.Equals(_fullPageMessageText, value, StringComparison.Ordinal)) return;

                _fullPageMessageText = value;
                OnPropertyChanged(nameof(FullPageMessageText));
            }
        }

        public string FullPageMessageButtonText
        {
            get { return _fullPageMessageButtonText; }
            set
            {
                if (string.Equals(_fullPageMessageButtonText, value, StringComparison.Ordinal)) return;

                _fullPageMessageButtonText = value;
                OnPropertyChanged(nameof(FullPageMessageButtonText));
            }
        }

        public bool ShowFullPageErrorText
        {
            get { return _showFullPageErrorText; }
            set
            {
                if (_showFullPageErrorText == value) return;

                _showFullPageErrorText = value;
                OnPropertyChanged(nameof(ShowFullPageErrorText));
            }
        }

        public string FullPageErrorText
        {
            get { return _fullPageErrorText; }
            set
            {
                if (string.Equals(_fullPageErrorText, value, StringComparison.Ordinal)) return;

                _fullPageErrorText = value;
                OnPropertyChanged(nameof(FullPageErrorText));
            }
        }

        /// <summary>
        /// Only derived classes can assign the command; the Show...Message helpers never set it, so
        /// the overlay button keeps whatever command, possibly none, was last assigned.
        /// </summary>
        public DelegateCommand FullPageMessageButtonCommand
        {
            get { return _fullPageMessageButtonCommand; }
            protected set
            {
                if (Equals(_fullPageMessageButtonCommand, value)) return;

                _fullPageMessageButtonCommand = value;
                OnPropertyChanged(nameof(FullPageMessageButtonCommand));
            }
        }

        /// <summary>
        /// Each Show...Message helper sets this to true last, after title, text and button label;
        /// nothing in this class sets it back to false.
        /// </summary>
        public bool ShowingFullPageMessage
        {
            get { return _showingFullPageMessage; }
            set
            {
                if (_showingFullPageMessage == value) return;

                _showingFullPageMessage = value;
                OnPropertyChanged(nameof(ShowingFullPageMessage));
            }
        }

        /// <summary>
        /// Seeded from IConfigService.TestMode in the constructor and re-read in RefreshConfig.
        /// </summary>
        public bool TestMode
        {
            get { return _testMode; }
            set
            {
                if (_testMode == value) return;

                _testMode = value;
                OnPropertyChanged(nameof(TestMode));
            }
        }
        #endregion

        #region Public IOC services

        /// <summary>
        /// Despite the underscore name, this is a public notifying property over the
        /// eventAggregator field; the constructor assigns it before calling GetEvent through it,
        /// and the keyboard handlers publish through it.
        /// </summary>
        public IEventAggregator _eventAggregator
        {
            get { return eventAggregator; }
            set
            {
                if (Equals(eventAggregator, value)) return;

                eventAggregator = value;
                OnPropertyChanged(nameof(_eventAggregator));
            }
        }

        public IConfigService _configService
        {
            get { return configService; }
            set
            {
                if (Equals(configService, value)) return;

                configService = value;
                OnPropertyChanged(nameof(_configService));
            }
        }
        #endregion
        #region Public Fields
        /// <summary>
        /// Plain public fields: changing them raises no PropertyChanged, so bindings do not see
        /// updates.
        /// </summary>
        public bool buttonClicked = false;
        public bool orientationVertical = true;
        #endregion

        #region Properties
        public bool ShowExitButton
        {
            get { return _showExitButton; }
            set
            {
                if (_showExitButton == value) return;

                _showExitButton = value;
                OnPropertyChanged(nameof(ShowExitButton));
            }
        }

        public bool EnableTabBar
        {
            get { return _enableTabBar; }
            set
            {
                if (_enableTabBar == value) return;

                _enableTabBar = value;
                OnPropertyChanged(nameof(EnableTabBar));
            }
        }
        #endregion

        #region Private fields
        private string _pageTitle;
        private bool _hasItems;
        private bool _isBusy;
        private bool _keyboardIsVisible;
        private string _fullPageMessageTitle;
        private string _fullPageMessageText;
        private string _fullPageMessageButtonText;
        private bool _showFullPageErrorText;
        private string _fullPageErrorText;
        private DelegateCommand _fullPageMessageButtonCommand;
        private bool _showingFullPageMessage;
        private IEventAggregator eventAggregator;
        private bool _testMode;
        private bool _showExitButton = false;
        /// <summary>
        /// Starts true, so the tab bar is enabled until a derived class clears it.
        /// </summary>
        private bool _enableTabBar = true;
        private IConfigService configService;
        /// <summary>
        /// Kept so the finalizer can unsubscribe the same delegates the constructor subscribed.
        /// </summary>
        private KeyboardProxy _keyboardProxy;
        #endregion

        #region Constructor

        /// <summary>
        /// Both services are dereferenced here, so a null for either throws. The aggregator must be
        /// stored before GetEvent is called through the property.
        /// </summary>
        public ViewModelBase(IConfigService configService, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _configService = configService;

            // From here on, each RefreshConfigEvent publication calls RefreshConfig, which
            // re-reads TestMode.
            _eventAggregator.GetEvent<RefreshConfigEvent>().Subscribe(RefreshConfig);

            TestMode = configService.TestMode;

            _keyboardProxy = new KeyboardProxy(this);
            // KeyboardService events are static; subscribing the proxy instead of this instance
            // keeps the static event from holding the view model strongly, so it can still be
            // collected and finalized.
            Forms9Patch.KeyboardService.Shown += _keyboardProxy.OnShown;
            Forms9Patch.KeyboardService.Hidden += _keyboardProxy.OnHidden;
        }

        /// <summary>
        /// Runs only once the view model is unreachable, which the weak proxy allows; it removes
        /// the proxy's handlers so they do not pile up on the static events.
        /// </summary>
        ~ViewModelBase()
        {
            Forms9Patch.KeyboardService.Shown -= _keyboardProxy.OnShown;
            Forms9Patch.KeyboardService.Hidden -= _keyboardProxy.OnHidden;
        }

        /// <summary>
        /// Forwards static keyboard events to its owner while the owner is alive; once the owner is
        /// collected, events are dropped until the finalizer detaches the proxy.
        /// </summary>
        private sealed class KeyboardProxy
        {
            private readonly WeakReference<ViewModelBase> _owner;

            public KeyboardProxy(ViewModelBase owner)
            {
                _owner = new WeakReference<ViewModelBase>(owner);
            }

            public void OnShown(object sender, EventArgs e)
            {
                ViewModelBase owner;
                // TryGetTarget fails after the owner has been collected, and the event is then
                // ignored.
                if (_owner.TryGetTarget(out owner)) owner.KeyboardService_Shown(sender, e);
            }

            public void OnHidden(object sender, EventArgs e)
            {
                ViewModelBase owner;
                if (_owner.TryGetTarget(out owner)) owner.KeyboardService_Hidden(sender, e);
            }
        }
        #endregion

        #region Private Methods
        protected void ShowPrimaryErrorMessage()
        {
            // Queues the updates on the main thread, so callers may be on background work; the
            // properties change later, not before this method returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                FullPageMessageTitle = "Error";
                FullPageMessageText = "There was an error retrieving the solar and lunar times.";
                FullPageMessageButtonText = "OK";
                // Set last so the overlay appears with its texts already in place.
                ShowingFullPageMessage = true;
            });
        }

        protected void ShowSpecifyStateErrorMessage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                FullPageMessageTitle = "Additional Information Required";
                FullPageMessageText = "Please Specify both City and State.";
                FullPageMessageButtonText = "OK";
                ShowingFullPageMessage = true;
            });
        }

        protected void ShowNoConnectionErrorMessage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                ShowingFullPageMessage = true;
            });
        }

        protected void ShowLocationErrorMessage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                FullPageMessageTitle = "Location Services Required";
                FullPageMessageText = "Unable to retrieve your current location. Please ensure you have allowed the application to access your location.";
                FullPageMessageButtonText = "OK";
                ShowingFullPageMessage = true;
            });
        }

        /// <summary>
        /// Differs from ShowLocationErrorMessage only in its text: this one is for GPS being off,
        /// not for location access being refused.
        /// </summary>
        protected void ShowLocationServiceErrorMessage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                FullPageMessageTitle = "Location Services Required";
                FullPageMessageText = "In order to utilize this feature, GPS must be enabled on your device.";
                FullPageMessageButtonText = "OK";
                ShowingFullPageMessage = true;
            });
        }
        #endregion

        #region INavigatedAware implementation
        /// <summary>
        /// Called when the implementer is being navigated away from.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Called when the implementer has been navigated to.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Called when the implementer is being navigated to.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        public virtual void OnNavigatingTo(NavigationParameters parameters)
        {
        }

        #endregion

        /// <summary>
        /// Called on each RefreshConfigEvent; an override that skips the base call leaves TestMode
        /// unchanged.
        /// </summary>
        protected virtual void RefreshConfig()
        {
            TestMode = _configService.TestMode;
        }

        #region Eventhandlers
        /// <summary>
        /// Reached only through KeyboardProxy. The guard drops repeated Shown events, so
        /// subscribers get one true per change to visible.
        /// </summary>
        private void KeyboardService_Shown(object sender, EventArgs e)
        {
            if (KeyboardIsVisible) return;

            KeyboardIsVisible = true;
            // Inside GetEvent<>, KeyboardIsVisible names the event type from SyteTra.Core.Events,
            // not the property.
            _eventAggregator.GetEvent<KeyboardIsVisible>().Publish(true);
        }

        private void KeyboardService_Hidden(object sender, EventArgs e)
        {
            // Mirrors the Shown guard: a Hidden event while already hidden publishes nothing.
            if (!KeyboardIsVisible) return;

            KeyboardIsVisible = false;
            // Publishes false on the same KeyboardIsVisible event that the Shown handler publishes
            // true on.
            _eventAggregator.GetEvent<KeyboardIsVisible>().Publish(false);
        }
        #endregion
    }
}
