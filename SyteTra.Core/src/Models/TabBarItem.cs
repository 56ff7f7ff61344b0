/*
 * Holds the bindable state of one tab bar entry: name, normal and active icon, page type, link,
 * active flag, numeric Id and a ReplacesActiveTab flag. Every setter returns early when the new
 * value equals the stored one. Otherwise it stores the value and raises PropertyChanged with the
 * matching SyteTraPageStrings member, so a listener sees one event per effective change.
 */
using System.ComponentModel;
using SyteTra.Core.Enums;

namespace SyteTra.Core.Models
{
  public class TabBarItem : INotifyPropertyChanged
  {
    private string name;
    private string icon;
    private string activeIcon;
    private SyteTraPageType type;
    private string link;
    private bool isActive;
    private int id;
    private bool replacesActiveTab;

    public string Name
    {
      get => name;
      set
      {
        // Ordinal, null-safe comparison: "Home" over "Home" is silent, while "home" over "Home"
        // raises the event.
        if (string.Equals(name, value))
          return;
        name = value;
        RaisePropertyChanged(SyteTraPageStrings.Name);
      }
    }

    public string Icon
    {
      get => icon;
      set
      {
        if (string.Equals(icon, value))
          return;
        icon = value;
        RaisePropertyChanged(SyteTraPageStrings.Icon);
      }
    }

    public string ActiveIcon
    {
      get => activeIcon;
      set
      {
        if (string.Equals(activeIcon, value))
          return;
        activeIcon = value;
        RaisePropertyChanged(SyteTraPageStrings.ActiveIcon);
      }
    }

    public SyteTraPageType Type
    {
      get => type;
      set
      {
        if (type == value)
          return;
        type = value;
        RaisePropertyChanged(SyteTraPageStrings.Type);
      }
    }

    public string Link
    {
      get => link;
      set
      {
        if (string.Equals(link, value))
          return;
        link = value;
        RaisePropertyChanged(SyteTraPageStrings.Link);
      }
    }

    public bool IsActive
    {
      get => isActive;
      set
      {
        if (isActive == value)
          return;
        isActive = value;
        RaisePropertyChanged(SyteTraPageStrings.IsActive);
      }
    }

    public int Id
    {
      get => id;
      set
      {
        // Plain int equality, so setting the Id to its current value raises nothing; on a new item
        // that value is 0.
        if (id == value)
          return;
        id = value;
        RaisePropertyChanged(SyteTraPageStrings.Id);
      }
    }

    public bool ReplacesActiveTab
    {
      get => replacesActiveTab;
      set
      {
        // Both bool fields start false, so on a new item only setting this to true notifies.
        if (replacesActiveTab == value)
          return;
        replacesActiveTab = value;
        RaisePropertyChanged(SyteTraPageStrings.ReplacesActiveTab);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      PropertyChangedEventHandler handler = this.PropertyChanged;
      handler?.Invoke(this, eventArgs);
    }
  }
}
