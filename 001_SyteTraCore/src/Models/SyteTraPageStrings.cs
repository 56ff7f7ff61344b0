namespace SyteTra.Core.Models
{
    /// <summary>
    /// Property names raised by the page, tab, dashboard and location models.
    /// </summary>
    public static class SyteTraPageStrings
    {
        public const string ActiveIcon = nameof(ActiveIcon);
        public const string ActiveTabReplacementPage = nameof(ActiveTabReplacementPage);
        public const string BackTitle = nameof(BackTitle);
        public const string BarButtons = nameof(BarButtons);
        public const string Config = nameof(Config);
        public const string FABImage = nameof(FABImage);
        public const string FABLink = nameof(FABLink);
        public const string FABModal = nameof(FABModal);
        public const string FABText = nameof(FABText);
        public const string HasBarButtons = nameof(HasBarButtons);
        public const string Icon = nameof(Icon);
        public const string Id = nameof(Id);
        public const string IsActive = nameof(IsActive);
        public const string IsBusy = nameof(IsBusy);
        public const string Link = nameof(Link);
        public const string ListItems = nameof(ListItems);
        public const string Location = nameof(Location);
        public const string LogoImage = nameof(LogoImage);
        public const string Name = nameof(Name);
        public const string PageAlertAndroid = nameof(PageAlertAndroid);
        public const string PageAlertFontSize = nameof(PageAlertFontSize);
        public const string PageAlertiOS = nameof(PageAlertiOS);
        public const string PageBackgroundImage = nameof(PageBackgroundImage);
        public const string PageLink = nameof(PageLink);
        public const string PageTitle = nameof(PageTitle);
        public const string PageType = nameof(PageType);
        public const string RedirectToExternalBrowser = nameof(RedirectToExternalBrowser);
        public const string ReplacesActiveTab = nameof(ReplacesActiveTab);
        public const string ShowButtons = nameof(ShowButtons);
        public const string ShowFAB = nameof(ShowFAB);
        public const string ShowPageBack = nameof(ShowPageBack);
        public const string ShowTabBar = nameof(ShowTabBar);
        public const string TargetType = nameof(TargetType);
        public const string Text = nameof(Text);
        public const string Type = nameof(Type);
    }

    /// <summary>
    /// Property names raised by the drawer menu and list page items.
    /// </summary>
    public static class Details
    {
        public const string BackTitle = nameof(BackTitle);
        public const string Icon = nameof(Icon);
        public const string IconSource = nameof(IconSource);
        public const string Link = nameof(Link);
        public const string MenuTitle = nameof(MenuTitle);
        public const string Name = nameof(Name);
        public const string NavigationUrl = nameof(NavigationUrl);
        public const string OpeninBrowser = nameof(OpeninBrowser);
        public const string PageTitle = nameof(PageTitle);
        public const string ShowPageBack = nameof(ShowPageBack);
        public const string TabNumber = nameof(TabNumber);
        public const string TargetType = nameof(TargetType);
        public const string Text = nameof(Text);
        public const string Type = nameof(Type);
        public const string Url = nameof(Url);
    }

    /// <summary>
    /// Property names raised by the licence verification models.
    /// </summary>
    public static class MTConstants
    {
        public const string CustomerId = nameof(CustomerId);
        public const string CustomerID = nameof(CustomerID);
        public const string DeviceId = nameof(DeviceId);
    }

    /// <summary>
    /// Harvest tag types sent with a game check; 0 means none.
    /// </summary>
    public enum HarvestTagTypes
    {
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
        public static readonly PropertyChangedEventArgs TestMode = new PropertyChangedEventArgs(nameof(TestMode));
        public static readonly PropertyChangedEventArgs Config = new PropertyChangedEventArgs(nameof(Config));
    }
}
