/*
 * Tracks the device position for binding, using the globally registered IGeoLocation service.
 * GetLocation sets IsBusy, takes the current position at once and then starts the location
 * service. The "LocationChanged" subscription made in the constructor later stores the reported
 * position, stops the service and clears IsBusy.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Models
{
  public class LocationModel : INotifyPropertyChanged
  {
    private IGeoLocation geo;
    private bool isBusy;
    private Position location;

    public bool IsBusy
    {
      get => isBusy;
      set
      {
        if (isBusy == value)
          return;
        isBusy = value;
        RaisePropertyChanged(SyteTraPageStrings.IsBusy);
      }
    }

    public LocationModel()
    {
      this.geo = DependencyService.Get<IGeoLocation>(DependencyFetchTarget.GlobalInstance);
      this.IsBusy = false;
      MessagingCenter.Subscribe<IGeoLocation, Position>(this, "LocationChanged", (sender, arg) =>
      {
        // A report of exactly 0,0 is dropped, so the service keeps running and IsBusy stays true
        // until a nonzero position arrives.
        if (arg.Latitude == 0.0 && arg.Longitude == 0.0)
          return;
        this.LocationChanged(arg);
      }, null);
    }

    public Position Location
    {
      get => location;
      set
      {
        if (location == value)
          return;
        location = value;
        RaisePropertyChanged(SyteTraPageStrings.Location);
      }
    }

    public async Task GetLocation()
    {
      // A call made while a request is pending returns at once; with no await, the method runs to
      // completion synchronously.
      if (this.IsBusy)
        return;
      this.IsBusy = true;
      this.Location = this.geo.GetCurrentPosition();
      this.geo.InitLocationService();
    }

    private async Task LocationChanged(Position pos)
    {
      this.Location = pos;
      this.geo.StopLocationService();
      this.IsBusy = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      PropertyChangedEventHandler handler = this.PropertyChanged;
      handler?.Invoke(this, eventArgs);
    }
  }
}
