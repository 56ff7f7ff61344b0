namespace SyteTra.Core.Converters
{
    /// <summary>
    /// Shared by the tab bar converters. A tab is shown active when the config asks for the active
    /// tab to be highlighted and the tab's Id is CoreApp.CurrentTab.
    /// </summary>
    internal static class ActiveTab
    {
        public static bool IsActive(object id)
        {
            return CoreApp.Config != null
                && CoreApp.Config.HighlightActiveTab
                && id is int tabId
                && tabId == CoreApp.CurrentTab;
        }
    }
}
