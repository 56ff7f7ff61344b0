/*
 * Holds the bindable settings of one page: title, images, page type and link, tab bar, floating
 * action button, back button, per-platform alert text, item lists and a nested PageConfig. Each
 * setter ignores a value equal to the stored one; otherwise it stores the value and raises
 * PropertyChanged with a SyteTraPageStrings member. HasBarButtons has no field of its own and is
 * derived from BarButtons, whose setter also announces it. A fresh instance shows the tab bar,
 * back button and buttons, and its alert font size is 20.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SyteTra.Core.Enums;

namespace SyteTra.Core.Models
{
  public class PageConfig : INotifyPropertyChanged
  {
    private string pageTitle;
    private string logoImage;
    private string pageBackgroundImage;
    private SyteTraPageType pageType;
    private string pageLink;
    private bool activeTabReplacementPage;
    /// <summary>
    /// True by default, so a new config shows the tab bar until set otherwise; showPageBack and
    /// showButtons follow the same rule.
    /// </summary>
    private bool showTabBar = true;
    private bool showFAB;
    private string fABText;
    private string fABImage;
    private string fABLink;
    private bool fABModal;
    private bool showPageBack = true;
    private string backTitle;
    private string pageAlertiOS;
    private string pageAlertAndroid;
    /// <summary>
    /// Holds a nested PageConfig of the same type, which is compared by reference like any other
    /// object.
    /// </summary>
    private PageConfig config;
    private List<ListPageItem> listItems;
    private List<ListPageItem> barButtons;
    private bool redirectToExternalBrowser;
    private bool showButtons = true;
    /// <summary>
    /// Starts at 20; the setter accepts any int, including zero or negative values.
    /// </summary>
    private int pageAlertFontSize = 20;

    public string PageTitle
    {
      get => pageTitle;
      set
      {
        // Ordinal, null-tolerant comparison: an identical title or null over null raises nothing,
        // while a change only in letter case does raise the event.
        if (string.Equals(pageTitle, value))
          return;
        pageTitle = value;
        RaisePropertyChanged(SyteTraPageStrings.PageTitle);
      }
    }

    public string LogoImage
    {
      get => logoImage;
      set
      {
        if (string.Equals(logoImage, value))
          return;
        logoImage = value;
        RaisePropertyChanged(SyteTraPageStrings.LogoImage);
      }
    }

    public string PageBackgroundImage
    {
      get => pageBackgroundImage;
      set
      {
        if (string.Equals(pageBackgroundImage, value))
          return;
        pageBackgroundImage = value;
        RaisePropertyChanged(SyteTraPageStrings.PageBackgroundImage);
      }
    }

    public SyteTraPageType PageType
    {
      get => pageType;
      set
      {
        // Enum comparison by value, so reassigning the current page type raises no event.
        if (pageType == value)
          return;
        pageType = value;
        RaisePropertyChanged(SyteTraPageStrings.PageType);
      }
    }

    public string PageLink
    {
      get => pageLink;
      set
      {
        if (string.Equals(pageLink, value))
          return;
        pageLink = value;
        RaisePropertyChanged(SyteTraPageStrings.PageLink);
      }
    }

    public bool ActiveTabReplacementPage
    {
      get => activeTabReplacementPage;
      set
      {
        if (activeTabReplacementPage == value)
          return;
        activeTabReplacementPage = value;
        RaisePropertyChanged(SyteTraPageStrings.ActiveTabReplacementPage);
      }
    }

    public bool ShowTabBar
    {
      get => showTabBar;
      set
      {
        if (showTabBar == value)
          return;
        showTabBar = value;
        RaisePropertyChanged(SyteTraPageStrings.ShowTabBar);
      }
    }

    public bool ShowFAB
    {
      get => showFAB;
      set
      {
        if (showFAB == value)
          return;
        showFAB = value;
        RaisePropertyChanged(SyteTraPageStrings.ShowFAB);
      }
    }

    public string FABText
    {
      get => fABText;
      set
      {
        if (string.Equals(fABText, value))
          return;
        fABText = value;
        RaisePropertyChanged(SyteTraPageStrings.FABText);
      }
    }

    public string FABImage
    {
      get => fABImage;
      set
      {
        if (string.Equals(fABImage, value))
          return;
        fABImage = value;
        RaisePropertyChanged(SyteTraPageStrings.FABImage);
      }
    }

    public string FABLink
    {
      get => fABLink;
      set
      {
        if (string.Equals(fABLink, value))
          return;
        fABLink = value;
        RaisePropertyChanged(SyteTraPageStrings.FABLink);
      }
    }

    public bool FABModal
    {
      get => fABModal;
      set
      {
        if (fABModal == value)
          return;
        fABModal = value;
        RaisePropertyChanged(SyteTraPageStrings.FABModal);
      }
    }

    public bool ShowPageBack
    {
      get => showPageBack;
      set
      {
        if (showPageBack == value)
          return;
        showPageBack = value;
        RaisePropertyChanged(SyteTraPageStrings.ShowPageBack);
      }
    }

    public string BackTitle
    {
      get => backTitle;
      set
      {
        if (string.Equals(backTitle, value))
          return;
        backTitle = value;
        RaisePropertyChanged(SyteTraPageStrings.BackTitle);
      }
    }

    public string PageAlertiOS
    {
      get => pageAlertiOS;
      set
      {
        if (string.Equals(pageAlertiOS, value))
          return;
        pageAlertiOS = value;
        RaisePropertyChanged(SyteTraPageStrings.PageAlertiOS);
      }
    }

    public string PageAlertAndroid
    {
      get => pageAlertAndroid;
      set
      {
        if (string.Equals(pageAlertAndroid, value))
          return;
        pageAlertAndroid = value;
        RaisePropertyChanged(SyteTraPageStrings.PageAlertAndroid);
      }
    }

    public PageConfig Config
    {
      get => config;
      set
      {
        // PageConfig does not override Equals, so object.Equals falls back to reference identity.
        // Another instance with the same settings still counts as a change; the same instance does
        // not.
        if (object.Equals(config, value))
          return;
        config = value;
        RaisePropertyChanged(SyteTraPageStrings.Config);
      }
    }

    public List<ListPageItem> ListItems
    {
      get => listItems;
      set
      {
        // Lists compare by reference, so adding or removing items in the current list raises
        // nothing. Only assigning a different List instance notifies, even one holding the same
        // items.
        if (object.Equals(listItems, value))
          return;
        listItems = value;
        RaisePropertyChanged(SyteTraPageStrings.ListItems);
      }
    }

    public List<ListPageItem> BarButtons
    {
      get => barButtons;
      set
      {
        if (object.Equals(barButtons, value))
          return;
        barButtons = value;
        // HasBarButtons is computed from this list and has no setter, so it is announced here.
        // Without this line, a binding on it would keep its old value after the list is replaced.
        RaisePropertyChanged(SyteTraPageStrings.HasBarButtons);
        RaisePropertyChanged(SyteTraPageStrings.BarButtons);
      }
    }

    public bool RedirectToExternalBrowser
    {
      get => redirectToExternalBrowser;
      set
      {
        if (redirectToExternalBrowser == value)
          return;
        redirectToExternalBrowser = value;
        RaisePropertyChanged(SyteTraPageStrings.RedirectToExternalBrowser);
      }
    }

    public bool ShowButtons
    {
      get => showButtons;
      set
      {
        if (showButtons == value)
          return;
        showButtons = value;
        RaisePropertyChanged(SyteTraPageStrings.ShowButtons);
      }
    }

    public int PageAlertFontSize
    {
      get => pageAlertFontSize;
      set
      {
        if (pageAlertFontSize == value)
          return;
        pageAlertFontSize = value;
        RaisePropertyChanged(SyteTraPageStrings.PageAlertFontSize);
      }
    }

    public bool HasBarButtons
    {
      get
      {
        // A null list and an empty list both give false; a list of two buttons gives true. A read
        // reflects in-place edits, but no event announces them.
        return BarButtons != null && BarButtons.Count > 0;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Takes ready-made event args, so callers pass SyteTraPageStrings members rather than property
    /// names.
    /// </summary>
    protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      // The local copy keeps the null check and the call on the same delegate, even if handlers
      // are removed meanwhile.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      handler?.Invoke(this, eventArgs);
    }
  }
}
