/*
 * Extends the map with a replaceable list of custom pins and a location model. Each of these
 * raises a property change only when the new value is not Equals to the current one. Adding to the
 * pin list in place raises nothing. Taps enter through OnTap with a position, which is wrapped in
 * MapTapEventArgs and raised as the Tapped event with this map as the sender.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Models
{
    public class CustomMap: Map
    {
        List<CustomPin> customPins = new List<CustomPin>();

        public List<CustomPin> CustomPins {
            get { return customPins; }
            set
            {
                if (Equals(customPins, value)) return;
                customPins = value;
                OnPropertyChanged("CustomPins");
            }
        }

        LocationModel location = new LocationModel();

        public LocationModel Location
        {
            get { return location; }
            set
            {
                if (Equals(location, value)) return;
                location = value;
                this.OnPropertyChanged("Location");
            }
        }

        //Handle a tap on the current view
        public event EventHandler<MapTapEventArgs> Tapped;
        /// <summary>
        /// Wraps the coordinate and forwards it to the virtual overload, which subclasses can
        /// override. With no subscribers, nothing happens.
        /// </summary>
        public void OnTap(Position coordinate)
        {
            OnTap(new MapTapEventArgs
            {
                Position = coordinate
            });
        }
        protected virtual void OnTap(MapTapEventArgs e)
        {
            Tapped?.Invoke(this, e);
        }

    }
    public class MapTapEventArgs : EventArgs
    {
        public Position Position { get; set; }
    }
}
