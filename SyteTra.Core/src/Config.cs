/*
 * Holds the application's configuration as one mutable object. It carries scalar switches, labels
 * and strings, plus lists and dictionaries of model objects for menus, tabs, maps, licensing, game
 * check, regions and forms. Every public property follows one pattern: the getter returns a
 * private backing field, and the setter returns early when the new value equals the stored one,
 * otherwise stores it and then raises PropertyChanged with the property's name. Listeners
 * subscribe through a custom add/remove pair that swaps the handler chain with
 * compare-and-exchange loops. GetPageConfig, GetMapConfig and GetUrl are null-returning key
 * lookups over PageConfigs, MapConfigs and Urls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SyteTra.Core.Models;
using System;
using SyteTra.Core.Models.Forms;

namespace SyteTra.Core
{
    /// <summary>
    /// Implements INotifyPropertyChanged so listeners can react when any setting is replaced. Field
    /// initializers set the starting state, and properties that are never assigned keep it: most
    /// strings and references start null, most flags false and SocialMediaColumns 0, while a
    /// handful of fields below carry explicit non-default values.
    /// </summary>
    public class Config : INotifyPropertyChanged
    {
        /// <summary>
        /// Handler chain behind PropertyChanged; it is null while nobody is subscribed. The
        /// [NonSerialized] mark keeps it out of serializers that honor that attribute, so
        /// subscribers are not carried along with a serialized copy of the settings.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _authString;
        /// <summary>
        /// CustomerLabel and HardCardCustomerLabel start with these texts. HardCardCustomerLabel is
        /// the public name of _hardCardLabel, and its event carries the property name, not the
        /// field name.
        /// </summary>
        private string _customerLabel = "ID";
        private string _hardCardLabel = "CID";
        /// <summary>
        /// Several flags start true rather than false: UseBiometrics, IsLatestVersion, PushEnabled,
        /// NativeLicenseView, ShowHardCardDob, HighlightActiveTab and TestAPIAccessibility.
        /// Assigning true to any of them before another value is set raises no event, since the
        /// value is unchanged.
        /// </summary>
        private bool _useBiometrics = true;
        private string _ebirdAuthString;
        private string _gaTrackingId;
        private bool _isLatestVersion = true;
        private bool _pushEnabled = true;
        private string _appStoreLinkiOS;
        private string _appStoreLinkAndroid;
        private bool _welcomePageIsRequired;
        /// <summary>
        /// RealmVersion starts at 1 rather than 0.
        /// </summary>
        private double _realmVersion = 1;
        private bool _changeSunMoonLocation;
        private string _mainPageUrl;
        private bool _showHardCard;
        /// <summary>
        /// Starts as the text "none", so a later null assignment differs from the stored value and
        /// raises an event.
        /// </summary>
        private string _hardCardHunterSafetyDisplay = "none";
        private bool _offlineCheckClickTime;
        private bool _nativeLicenseView = true;
        private string _guestCid = "";
        private bool _filterGameCheckHistory;
        private bool _showHardCardDob = true;
        private string _initialDbSeedDate;
        private bool _highlightActiveTab = true;
        /// <summary>
        /// The collection and model fields from here on stay null until assigned. GetPageConfig,
        /// GetMapConfig and GetUrl expect PageConfigs, MapConfigs and Urls to have been assigned
        /// before they are called.
        /// </summary>
        private Dictionary<string, PageConfig> _pageConfigs;
        private string _drawerLogoImage;
        private List<DrawerMenuItem> _drawerMenuData;
        private List<TabBarItem> _tabBarData;
        private List<DashboardItem> _dashboardData;

        private Dictionary<string, MapConfig> _mapConfigs;
        private MapConfig _tidesConfig;
        private MapConfig _seasConfig;
        private int _socialMediaColumns;
        private string _socialMediaBackgroundImage;
        private List<SocialItem> _socialMediaData;
        private LicensingConfig _licensingConfig;
        private bool _tlsRequired;
        private GameCheckConfig _gameCheckData;
        private List<LandType> _landTypes;
        private List<County> _counties;
        private List<County> _countiesAlligator;
        private List<WMA> _wildlifeManagementAreas;
        private List<WMACounty> _wmaCounties;
        private List<DMU> _deerManagmentUnits;
        private List<DMUCounty> _dmuCounties;
        private List<Question> _cwdQuestions;
        private CWDCountyCheck _cwdCountyCheck;
        private FormsConfig _formsData;
        private List<State> _states;
        private Dictionary<string, string> _urls;
        private bool _showMaintenanceWindow;
        private bool _testUnreachableAccountUrl;
        private bool _testUnreachableHarvestUrl;
        private bool _testApiAccessibility = true;
        /// <summary>
        /// Static string.Equals compares ordinally and treats two nulls as equal. Re-assigning
        /// identical text, or null over null, leaves the field alone and raises nothing, while a
        /// change in letter case counts as different. The event is raised only after the field is
        /// written, so a handler that reads AuthString sees the new value.
        /// </summary>
        public string AuthString
        {
            get => _authString;
            set
            {
                if (string.Equals(_authString, value)) return;
                _authString = value;
                OnPropertyChanged(nameof(AuthString));
            }
        }

        public string CustomerLabel
        {
            get => _customerLabel;
            set
            {
                if (string.Equals(_customerLabel, value)) return;
                _customerLabel = value;
                OnPropertyChanged(nameof(CustomerLabel));
            }
        }

        /// <summary>
        /// Listeners must match on "HardCardCustomerLabel", because nameof yields the property name
        /// even though the field is _hardCardLabel.
        /// </summary>
        public string HardCardCustomerLabel
        {
            get => _hardCardLabel;
            set
            {
                if (string.Equals(_hardCardLabel, value)) return;
                _hardCardLabel = value;
                OnPropertyChanged(nameof(HardCardCustomerLabel));
            }
        }

        /// <summary>
        /// Because the default is true, the first event for this property fires only when some code
        /// assigns false.
        /// </summary>
        public bool UseBiometrics
        {
            get => _useBiometrics;
            set
            {
                if (_useBiometrics == value) return;
                _useBiometrics = value;
                OnPropertyChanged(nameof(UseBiometrics));
            }
        }
        public string EbirdAuthString
        {
            get => _ebirdAuthString;
            set
            {
                if (string.Equals(_ebirdAuthString, value)) return;
                _ebirdAuthString = value;
                OnPropertyChanged(nameof(EbirdAuthString));
            }
        }

        public string GATrackingId
        {
            get => _gaTrackingId;
            set
            {
                if (string.Equals(_gaTrackingId, value)) return;
                _gaTrackingId = value;
                OnPropertyChanged(nameof(GATrackingId));
            }
        }

        public bool IsLatestVersion
        {
            get => _isLatestVersion;
            set
            {
                if (_isLatestVersion == value) return;
                _isLatestVersion = value;
                OnPropertyChanged(nameof(IsLatestVersion));
            }
        }

        public bool PushEnabled
        {
            get => _pushEnabled;
            set
            {
                if (_pushEnabled == value) return;
                _pushEnabled = value;
                OnPropertyChanged(nameof(PushEnabled));
            }
        }

        public string AppStoreLinkiOS { 
            get => _appStoreLinkiOS; 
            set 
            { 
                if (string.Equals(_appStoreLinkiOS, value)) return; 
                _appStoreLinkiOS = value; 
                OnPropertyChanged(nameof(AppStoreLinkiOS));
            } 
        }

        public string AppStoreLinkAndroid { 
            get => _appStoreLinkAndroid; 
            set 
            { 
                if (string.Equals(_appStoreLinkAndroid, value)) return; 
                _appStoreLinkAndroid = value; 
                OnPropertyChanged(nameof(AppStoreLinkAndroid));
            } 
        }

        public bool WelcomePageIsRequired
        {
            get => _welcomePageIsRequired;
            set
            {
                if (_welcomePageIsRequired == value) return;
                _welcomePageIsRequired = value;
                OnPropertyChanged(nameof(WelcomePageIsRequired));
            }
        }

        /// <summary>
        /// Compared with ==, so 1 and 1.0 are the same value and raise nothing. A NaN never equals
        /// itself, so each NaN assignment raises an event.
        /// </summary>
        public double RealmVersion { 
            get => _realmVersion; 
            set 
            {
                if (_realmVersion == value) return;
                _realmVersion = value; 
                OnPropertyChanged(nameof(RealmVersion));
            } 
        }

        public bool ChangeSunMoonLocation
        {
            get => _changeSunMoonLocation;
            set
            {
                if (_changeSunMoonLocation == value) return;
                _changeSunMoonLocation = value;
                OnPropertyChanged(nameof(ChangeSunMoonLocation));
            }
        }
        public string MainPageUrl
        {
            get => _mainPageUrl;
            set
            {
                if (string.Equals(_mainPageUrl, value)) return;
                _mainPageUrl = value;
                OnPropertyChanged(nameof(MainPageUrl));
            }
        }

        public bool ShowHardCard
        {
            get => _showHardCard;
            set
            {
                if (_showHardCard == value) return;
                _showHardCard = value;
                OnPropertyChanged(nameof(ShowHardCard));
            }
        }

        public string HardCardHunterSafetyDisplay
        {
            get => _hardCardHunterSafetyDisplay;
            set
            {
                if (string.Equals(_hardCardHunterSafetyDisplay, value)) return;
                _hardCardHunterSafetyDisplay = value;
                OnPropertyChanged(nameof(HardCardHunterSafetyDisplay));
            }
        }

        public bool OfflineCheckClickTime
        {
            get => _offlineCheckClickTime;
            set
            {
                if (_offlineCheckClickTime == value) return;
                _offlineCheckClickTime = value;
                OnPropertyChanged(nameof(OfflineCheckClickTime));
            }
        }

        public bool NativeLicenseView
        {
            get => _nativeLicenseView;
            set
            {
                if (_nativeLicenseView == value) return;
                _nativeLicenseView = value;
                OnPropertyChanged(nameof(NativeLicenseView));
            }
        }

        public string GuestCid
        {
            get => _guestCid;
            set
            {
                if (string.Equals(_guestCid, value)) return;
                _guestCid = value;
                OnPropertyChanged(nameof(GuestCid));
            }
        }

        public bool FilterGameCheckHistory
        {
            get => _filterGameCheckHistory;
            set
            {
                if (_filterGameCheckHistory == value) return;
                _filterGameCheckHistory = value;
                OnPropertyChanged(nameof(FilterGameCheckHistory));
            }
        }

        public bool ShowHardCardDob
        {
            get => _showHardCardDob;
            set
            {
                if (_showHardCardDob == value) return;
                _showHardCardDob = value;
                OnPropertyChanged(nameof(ShowHardCardDob));
            }
        }
        public string InitialDbSeedDate
        {
            get => _initialDbSeedDate;
            set
            {
                if (string.Equals(_initialDbSeedDate, value)) return;
                _initialDbSeedDate = value;
                OnPropertyChanged(nameof(InitialDbSeedDate));
            }
        }

        public bool HighlightActiveTab
        {
            get => _highlightActiveTab;
            set
            {
                if (_highlightActiveTab == value) return;
                _highlightActiveTab = value;
                OnPropertyChanged(nameof(HighlightActiveTab));
            }
        }

        /// <summary>
        /// Equals(object, object) checks reference identity first, then nulls, then calls the
        /// instance Equals. Dictionary does not override Equals, so only the same instance counts
        /// as unchanged. Assigning a new dictionary with identical entries still raises an event.
        /// Adding or removing entries on the stored dictionary raises none, even though
        /// GetPageConfig sees the change at once.
        /// </summary>
        public Dictionary<string, PageConfig> PageConfigs { 
            get => _pageConfigs; 
            set 
            { 
                if (Equals(_pageConfigs, value)) return; 
                _pageConfigs = value; 
                OnPropertyChanged(nameof(PageConfigs));
            } 
        }

        public string DrawerLogoImage {
            get => _drawerLogoImage;
            set
            {
                if (string.Equals(_drawerLogoImage, value)) return;
                _drawerLogoImage = value;
                OnPropertyChanged(nameof(DrawerLogoImage));
            }
        }

        /// <summary>
        /// The same reference rule applies to List: in-place edits to the stored list go unnoticed
        /// by listeners, so replace the whole list to notify them.
        /// </summary>
        public List<DrawerMenuItem> DrawerMenuData {
            get => _drawerMenuData; 
            set {
                if (Equals(_drawerMenuData, value)) return;
                _drawerMenuData = value;
                OnPropertyChanged(nameof(DrawerMenuData));
            } 
        }

        public List<TabBarItem> TabBarData {
            get => _tabBarData; 
            set {
                if (Equals(_tabBarData, value)) return;
                _tabBarData = value;
                OnPropertyChanged(nameof(TabBarData));
            }
        }

        public List<DashboardItem> DashboardData {
            get => _dashboardData; 
            set {
                if (Equals(_dashboardData, value)) return;
                _dashboardData = value;
                OnPropertyChanged(nameof(DashboardData));
            }
        }

        public Dictionary<string, MapConfig> MapConfigs {
            get => _mapConfigs; 
            set {
                if (Equals(_mapConfigs, value)) return;
                _mapConfigs = value;
                OnPropertyChanged(nameof(MapConfigs));
            }
        }

        /// <summary>
        /// Unlike the list and dictionary properties, the check here reaches MapConfig's own Equals
        /// when both values are non-null. Whether an equal but distinct config raises an event
        /// therefore depends on that type.
        /// </summary>
        public MapConfig TidesConfig {
            get => _tidesConfig; 
            set { 
                if (Equals(_tidesConfig, value)) return; 
                _tidesConfig = value; 
                OnPropertyChanged(nameof(TidesConfig));
            } 
        }

        public MapConfig SeasConfig {
            get => _seasConfig; 
            set { 
                if (Equals(_seasConfig, value)) return;
                _seasConfig = value;
                OnPropertyChanged(nameof(SeasConfig));
            } 
        }

        /// <summary>
        /// Starts at 0. The setter stores any int, including zero or negative values, without a
        /// range check.
        /// </summary>
        public int SocialMediaColumns { 
            get => _socialMediaColumns; 
            set 
            { 
                if (_socialMediaColumns == value) return;
                _socialMediaColumns = value;
                OnPropertyChanged(nameof(SocialMediaColumns));
            } 
        }

        public string SocialMediaBackgroundImage
        {
            get => _socialMediaBackgroundImage;
            set
            {
                if (string.Equals(_socialMediaBackgroundImage, value)) return;
                _socialMediaBackgroundImage = value;
                OnPropertyChanged(nameof(SocialMediaBackgroundImage));
            }
        }

        public List<SocialItem> SocialMediaData {
            get => _socialMediaData; 
            set { 
                if (Equals(_socialMediaData, value)) return; 
                _socialMediaData = value; 
                OnPropertyChanged(nameof(SocialMediaData));
            } 
        }

        public LicensingConfig LicensingConfig {
            get => _licensingConfig;
            set {
                if (Equals(_licensingConfig, value)) return;
                _licensingConfig = value;
                OnPropertyChanged(nameof(LicensingConfig));
            }
        }

        public bool TlsRequired {
            get => _tlsRequired;
            set { 
                if (_tlsRequired == value) return; 
                _tlsRequired = value;
                OnPropertyChanged(nameof(TlsRequired));
            }
        }

        public GameCheckConfig GameCheckData {
            get => _gameCheckData;
            set
            {
                if (Equals(_gameCheckData, value)) return;
                _gameCheckData = value;
                OnPropertyChanged(nameof(GameCheckData));
            }
        }

        public List<LandType> LandTypes {
            get => _landTypes;
            set {
                if (Equals(_landTypes, value)) return;
                _landTypes = value;
                OnPropertyChanged(nameof(LandTypes));
            }
        }

        public List<County> Counties {
            get => _counties;
            set {
                if (Equals(_counties, value)) return; 
                _counties = value;
                OnPropertyChanged(nameof(Counties));
            }
        }

        /// <summary>
        /// A list separate from Counties, though it holds the same element type. Each raises its
        /// own event, so assigning the same list instance to both still notifies two independent
        /// properties.
        /// </summary>
        public List<County> CountiesAlligator {
            get => _countiesAlligator;
            set {
                if (Equals(_countiesAlligator, value)) return;
                _countiesAlligator = value;
                OnPropertyChanged(nameof(CountiesAlligator));
            }
        }

        public List<WMA> WildlifeManagementAreas {
            get => _wildlifeManagementAreas;
            set { 
                if (Equals(_wildlifeManagementAreas, value)) return;
                _wildlifeManagementAreas = value;
                OnPropertyChanged(nameof(WildlifeManagementAreas));
            }
        }

        public List<WMACounty> WMACounties {
            get => _wmaCounties;
            set {
                if (Equals(_wmaCounties, value)) return;
                _wmaCounties = value;
                OnPropertyChanged(nameof(WMACounties));
            }
        }

        /// <summary>
        /// Backed by _deerManagmentUnits. The event uses the property's spelling, which is what
        /// listeners match on.
        /// </summary>
        public List<DMU> DeerManagementUnits {
            get => _deerManagmentUnits;
            set {
                if (Equals(_deerManagmentUnits, value)) return;
                _deerManagmentUnits = value;
                OnPropertyChanged(nameof(DeerManagementUnits));
            }
        }

        public List<DMUCounty> DMUCounties {
            get => _dmuCounties;
            set {
                if (Equals(_dmuCounties, value)) return;
                _dmuCounties = value;
                OnPropertyChanged(nameof(DMUCounties));
            }
        }
        
        public List<Question> CWDQuestions {
            get => _cwdQuestions;
            set {
                if (Equals(_cwdQuestions, value)) return;
                _cwdQuestions = value;
                OnPropertyChanged(nameof(CWDQuestions));
            }
        }

        public CWDCountyCheck CWDCountyCheck {
            get => _cwdCountyCheck;
            set
            {
                if (Equals(_cwdCountyCheck, value)) return;
                _cwdCountyCheck = value;
                OnPropertyChanged(nameof(CWDCountyCheck));
            }
        }

        public FormsConfig FormsData {
            get => _formsData;
            set { 
                if (Equals(_formsData, value)) return;
                _formsData = value;
                OnPropertyChanged(nameof(FormsData));
            }
        }

        public List<State> States {
            get => _states;
            set {
                if (Equals(_states, value)) return; 
                _states = value;
                OnPropertyChanged(nameof(States));
            }
        }

        /// <summary>
        /// Feeds GetUrl. Replacing the dictionary raises an event, but editing an entry in place
        /// does not.
        /// </summary>
        public Dictionary<string, string> Urls {
            get => _urls;
            set {
                if (Equals(_urls, value)) return; 
                _urls = value;
                OnPropertyChanged(nameof(Urls));
            }
        }

        public bool ShowMaintenanceWindow {
            get => _showMaintenanceWindow;
            set {
                if (_showMaintenanceWindow == value) return;
                _showMaintenanceWindow = value;
                OnPropertyChanged(nameof(ShowMaintenanceWindow));
            }
        }

        /// <summary>
        /// This flag and TestUnreachableHarvestURL start false, while TestAPIAccessibility starts
        /// true. Their events keep the upper-case "URL" and "API" spellings of the property names,
        /// not the field names.
        /// </summary>
        public bool TestUnreachableAccountURL {
            get => _testUnreachableAccountUrl;
            set {
                if (_testUnreachableAccountUrl == value) return;
                _testUnreachableAccountUrl = value;
                OnPropertyChanged(nameof(TestUnreachableAccountURL));
            }
        }

        public bool TestUnreachableHarvestURL {
            get => _testUnreachableHarvestUrl;
            set {
                if (_testUnreachableHarvestUrl == value) return;
                _testUnreachableHarvestUrl = value;
                OnPropertyChanged(nameof(TestUnreachableHarvestURL));
            }
        }

        public bool TestAPIAccessibility {
            get => _testApiAccessibility;
            set {
                if (_testApiAccessibility == value) return;
                _testApiAccessibility = value;
                OnPropertyChanged(nameof(TestAPIAccessibility));
            }
        }

        /// <summary>
        /// Custom accessors replace the default field-like event, so the shared _propertyChanged
        /// field is updated without a lock.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Each pass builds a combined chain from a snapshot and writes it only if
                // _propertyChanged still holds that snapshot. CompareExchange returns what it
                // found, so if another thread changed the chain in between, the found value
                // differs, becomes the new snapshot and the combine is redone. Example: snapshot
                // A, another thread swaps in A+B, the exchange fails and returns A+B, and the next
                // pass writes A+B+value. Combining with a null value leaves the chain unchanged.
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, combined, newHandler);
                } while (handler != newHandler);
            }
            remove
            {
                // Same retry loop with Delegate.Remove, which drops the last occurrence of the
                // handler. Removing a handler that was never added returns the chain unchanged.
                // Removing the only handler yields null, so the raise path then skips invocation.
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, removed, newHandler);
                } while (handler != newHandler);
            }
        }

        /// <summary>
        /// Protected so derived classes can raise the event with a PropertyChangedEventArgs they
        /// build themselves.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The field is read once into a local, so an unsubscribe on another thread that sets
            // it to null between the check and the call cannot cause a null dereference. A handler
            // removed after this read may still be called once. Handlers run synchronously on the
            // setter's thread in subscription order, and an exception from one propagates out of
            // the property setter.
            PropertyChangedEventHandler handler = _propertyChanged;
            handler?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Builds a fresh PropertyChangedEventArgs for each call. Every setter passes nameof(...),
        /// so the name follows any rename of the property.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns null rather than throwing for a null, empty or whitespace-only key and for a key
        /// the dictionary lacks. Otherwise it returns the stored entry, which may itself be null.
        /// Keys are not trimmed, and matching uses the dictionary's own comparer. For example,
        /// "Home" finds an entry stored as "home" only if the dictionary was built
        /// case-insensitive, while "  " returns null without touching the dictionary.
        /// </summary>
        public PageConfig GetPageConfig(string page)
        {
            return string.IsNullOrWhiteSpace(page) || !PageConfigs.ContainsKey(page) ? null : PageConfigs[page];
        }


        /// <summary>
        /// Same contract as GetPageConfig, but over MapConfigs. TidesConfig and SeasConfig are
        /// separate properties and are not reached by this lookup.
        /// </summary>
        public MapConfig GetMapConfig(string page)
        {
            return string.IsNullOrWhiteSpace(page) || !MapConfigs.ContainsKey(page) ? null : MapConfigs[page];
        }

        /// <summary>
        /// Same contract over Urls. Callers cannot tell a missing key from a key stored with a null
        /// value, since both return null.
        /// </summary>
        public string GetUrl(string key)
        {
            return string.IsNullOrWhiteSpace(key) || !Urls.ContainsKey(key) ? null : Urls[key];
        }

    }
}
