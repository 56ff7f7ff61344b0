/*
 * Holds the bindable state of one dashboard tile. Each property has a private field, and its
 * setter stores the value and fires PropertyChanged through RaisePropertyChanged, so a listener
 * such as a data binding gets one event per effective assignment.
 */
using System.ComponentModel;
using SyteTra.Core.Enums;

namespace SyteTra.Core.Models
{
  /// <summary>
  /// Dashboard tile that notifies on real changes only. It passes the same SyteTraPageStrings
  /// members as TabBarItem for Name, Icon, Type, Link and IsActive.
  /// </summary>
  public class DashboardItem : INotifyPropertyChanged
  {
    private string name;
    private string icon;
    private SyteTraPageType type;
    private string link;
    private bool isActive;
    private string targetType;
    private string text;

    public string Name
    {
      get => name;
      set
      {
        // Static string.Equals compares ordinally and accepts nulls: "Home" over "Home" or null
        // over null returns early, while "home" over "Home" differs by case and raises the event.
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

    public SyteTraPageType Type
    {
      get => type;
      set
      {
        // Enum values compare by their underlying number, so reassigning the current page type
        // raises no event.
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

    public string TargetType
    {
      get => targetType;
      set
      {
        if (string.Equals(targetType, value))
          return;
        targetType = value;
        RaisePropertyChanged(SyteTraPageStrings.TargetType);
      }
    }

    public string Text
    {
      get => text;
      set
      {
        if (string.Equals(text, value))
          return;
        text = value;
        RaisePropertyChanged(SyteTraPageStrings.Text);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      // The delegate is copied to a local before the null check. If the last handler unsubscribes
      // on another thread, the call still does not see null between the check and the invoke.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      handler?.Invoke(this, eventArgs);
    }
  }
}
