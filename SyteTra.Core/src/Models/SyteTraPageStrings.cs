/*
 * Holds one shared PropertyChangedEventArgs per property name, plus name constants and an enum, so
 * models and view models can raise change notifications by passing a ready instance instead of
 * building new args on each change. Each field's PropertyName comes from nameof of the field
 * itself, so the raised name is exactly that field's identifier. The same name can appear in
 * several classes (BackTitle, Icon, Config); those are separate instances that carry the same
 * text. Every member is static readonly or const, so nothing here changes after type
 * initialization.
 */
namespace SyteTra.Core.Models
{
    using System.ComponentModel;

    /// <summary>
    /// Property names raised by the page, tab, dashboard and location models.
    /// </summary>
    public static class SyteTraPageStrings
    {
        /// <summary>
        /// Inside this class nameof(ActiveIcon) resolves to this field and gives "ActiveIcon".
        /// Renaming a field therefore changes the name that listeners receive. It must keep
        /// matching the property it reports, or bindings to that property will not refresh.
        /// </summary>
        public static readonly PropertyChangedEventArgs ActiveIcon = new PropertyChangedEventArgs(nameof(ActiveIcon));
        public static readonly PropertyChangedEventArgs ActiveTabReplacementPage = new PropertyChangedEventArgs(nameof(ActiveTabReplacementPage));
        public static readonly PropertyChangedEventArgs BackTitle = new PropertyChangedEventArgs(nameof(BackTitle));
        public static readonly PropertyChangedEventArgs BarButtons = new PropertyChangedEventArgs(nameof(BarButtons));
        /// <summary>
        /// This field and EventArgsCache.Config further down are two separate objects with the same
        /// PropertyName, "Config". Either one reports a change of a property of that name.
        /// </summary>
        public static readonly PropertyChangedEventArgs Config = new PropertyChangedEventArgs(nameof(Config));
        public static readonly PropertyChangedEventArgs FABImage = new PropertyChangedEventArgs(nameof(FABImage));
        public static readonly PropertyChangedEventArgs FABLink = new PropertyChangedEventArgs(nameof(FABLink));
        public static readonly PropertyChangedEventArgs FABModal = new PropertyChangedEventArgs(nameof(FABModal));
        public static readonly PropertyChangedEventArgs FABText = new PropertyChangedEventArgs(nameof(FABText));
        public static readonly PropertyChangedEventArgs HasBarButtons = new PropertyChangedEventArgs(nameof(HasBarButtons));
        public static readonly PropertyChangedEventArgs Icon = new PropertyChangedEventArgs(nameof(Icon));
        public static readonly PropertyChangedEventArgs Id = new PropertyChangedEventArgs(nameof(Id));
        public static readonly PropertyChangedEventArgs IsActive = new PropertyChangedEventArgs(nameof(IsActive));
        public static readonly PropertyChangedEventArgs IsBusy = new PropertyChangedEventArgs(nameof(IsBusy));
        public static readonly PropertyChangedEventArgs Link = new PropertyChangedEventArgs(nameof(Link));
        public static readonly PropertyChangedEventArgs ListItems = new PropertyChangedEventArgs(nameof(ListItems));
        public static readonly PropertyChangedEventArgs Location = new PropertyChangedEventArgs(nameof(Location));
        public static readonly PropertyChangedEventArgs LogoImage = new PropertyChangedEventArgs(nameof(LogoImage));
        public static readonly PropertyChangedEventArgs Name = new PropertyChangedEventArgs(nameof(Name));
        public static readonly PropertyChangedEventArgs PageAlertAndroid = new PropertyChangedEventArgs(nameof(PageAlertAndroid));
        public static readonly PropertyChangedEventArgs PageAlertFontSize = new PropertyChangedEventArgs(nameof(PageAlertFontSize));
        public static readonly PropertyChangedEventArgs PageAlertiOS = new PropertyChangedEventArgs(nameof(PageAlertiOS));
        public static readonly PropertyChangedEventArgs PageBackgroundImage = new PropertyChangedEventArgs(nameof(PageBackgroundImage));
        public static readonly PropertyChangedEventArgs PageLink = new PropertyChangedEventArgs(nameof(PageLink));
        public static readonly PropertyChangedEventArgs PageTitle = new PropertyChangedEventArgs(nameof(PageTitle));
        public static readonly PropertyChangedEventArgs PageType = new PropertyChangedEventArgs(nameof(PageType));
        public static readonly PropertyChangedEventArgs RedirectToExternalBrowser = new PropertyChangedEventArgs(nameof(RedirectToExternalBrowser));
        public static readonly PropertyChangedEventArgs ReplacesActiveTab = new PropertyChangedEventArgs(nameof(ReplacesActiveTab));
        public static readonly PropertyChangedEventArgs ShowButtons = new PropertyChangedEventArgs(nameof(ShowButtons));
        public static readonly PropertyChangedEventArgs ShowFAB = new PropertyChangedEventArgs(nameof(ShowFAB));
        public static readonly PropertyChangedEventArgs ShowPageBack = new PropertyChangedEventArgs(nameof(ShowPageBack));
        public static readonly PropertyChangedEventArgs ShowTabBar = new PropertyChangedEventArgs(nameof(ShowTabBar));
        public static readonly PropertyChangedEventArgs TargetType = new PropertyChangedEventArgs(nameof(TargetType));
        public static readonly PropertyChangedEventArgs Text = new PropertyChangedEventArgs(nameof(Text));
        public static readonly PropertyChangedEventArgs Type = new PropertyChangedEventArgs(nameof(Type));
    }

    /// <summary>
    /// Property names raised by the drawer menu and list page items.
    /// </summary>
    public static class Details
    {
        /// <summary>
        /// Details repeats several names from SyteTraPageStrings (BackTitle, Icon, Link, Name,
        /// PageTitle, ShowPageBack, TargetType, Text, Type). The copies give equal PropertyName
        /// values, so which class a model picks does not change the name a listener sees.
        /// </summary>
        public static readonly PropertyChangedEventArgs BackTitle = new PropertyChangedEventArgs(nameof(BackTitle));
        public static readonly PropertyChangedEventArgs Icon = new PropertyChangedEventArgs(nameof(Icon));
        public static readonly PropertyChangedEventArgs IconSource = new PropertyChangedEventArgs(nameof(IconSource));
        public static readonly PropertyChangedEventArgs Link = new PropertyChangedEventArgs(nameof(Link));
        public static readonly PropertyChangedEventArgs MenuTitle = new PropertyChangedEventArgs(nameof(MenuTitle));
        public static readonly PropertyChangedEventArgs Name = new PropertyChangedEventArgs(nameof(Name));
        public static readonly PropertyChangedEventArgs NavigationUrl = new PropertyChangedEventArgs(nameof(NavigationUrl));
        /// <summary>
        /// The raised name is spelled "OpeninBrowser" with a lower-case i, exactly as this
        /// identifier. A property spelled any other way will not be matched by this instance.
        /// </summary>
        public static readonly PropertyChangedEventArgs OpeninBrowser = new PropertyChangedEventArgs(nameof(OpeninBrowser));
        public static readonly PropertyChangedEventArgs PageTitle = new PropertyChangedEventArgs(nameof(PageTitle));
        public static readonly PropertyChangedEventArgs ShowPageBack = new PropertyChangedEventArgs(nameof(ShowPageBack));
        public static readonly PropertyChangedEventArgs TabNumber = new PropertyChangedEventArgs(nameof(TabNumber));
        public static readonly PropertyChangedEventArgs TargetType = new PropertyChangedEventArgs(nameof(TargetType));
        public static readonly PropertyChangedEventArgs Text = new PropertyChangedEventArgs(nameof(Text));
        public static readonly PropertyChangedEventArgs Type = new PropertyChangedEventArgs(nameof(Type));
        public static readonly PropertyChangedEventArgs Url = new PropertyChangedEventArgs(nameof(Url));
    }

    /// <summary>
    /// Property names raised by the licence verification models.
    /// </summary>
    public static class MTConstants
    {
        /// <summary>
        /// C# names are case-sensitive, so CustomerId and CustomerID are two fields that raise two
        /// different names. Use the one whose spelling matches the property being reported.
        /// </summary>
        public static readonly PropertyChangedEventArgs CustomerId = new PropertyChangedEventArgs(nameof(CustomerId));
        public static readonly PropertyChangedEventArgs CustomerID = new PropertyChangedEventArgs(nameof(CustomerID));
        public static readonly PropertyChangedEventArgs DeviceId = new PropertyChangedEventArgs(nameof(DeviceId));
    }

    /// <summary>
    /// Harvest tag types sent with a game check; 0 means none.
    /// </summary>
    public enum HarvestTagTypes
    {
        /// <summary>
        /// Turkey is pinned to 1 and each later member counts up from it: BonusDeer 2, WhiteTail 3,
        /// Bear 4, Other 5. Inserting or reordering members shifts these numbers and so changes the
        /// values a game check carries.
        /// </summary>
        Turkey = 1,
        BonusDeer,
        WhiteTail,
        Bear,
        Other
    }
}

namespace SyteTra.Core
{
    using System.ComponentModel;

    /// <summary>
    /// Property names raised by the law-enforcement home view model.
    /// </summary>
    public static class VMProperty
    {
        /// <summary>
        /// Unlike the args above, these are compile-time strings, usable where a constant is
        /// required, such as switch cases or attribute arguments. Because they are const, their
        /// text is copied into each assembly that uses them at compile time.
        /// </summary>
        public const string LastUpdated = nameof(LastUpdated);
        public const string OfflineDBSyncFailed = nameof(OfflineDBSyncFailed);
        public const string OnFirstLoad = nameof(OnFirstLoad);
        public const string SeedingData = nameof(SeedingData);
        public const string SelectedItem = nameof(SelectedItem);
        public const string ShowDetailResultsView = nameof(ShowDetailResultsView);
        public const string TestingMode = nameof(TestingMode);
    }

    /// <summary>
    /// Event args reused by the config service's change notifications.
    /// </summary>
    public static class EventArgsCache
    {
        /// <summary>
        /// This class is declared in SyteTra.Core rather than SyteTra.Core.Models, so code in that
        /// namespace can use it without importing Models. The name raised here is "TestMode", taken
        /// from this field, which is a different name from VMProperty.TestingMode.
        /// </summary>
        public static readonly PropertyChangedEventArgs TestMode = new PropertyChangedEventArgs(nameof(TestMode));
        public static readonly PropertyChangedEventArgs Config = new PropertyChangedEventArgs(nameof(Config));
    }
}
