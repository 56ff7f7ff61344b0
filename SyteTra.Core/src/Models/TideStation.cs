/*
 * Holds one tide station's identifier, coordinates and name, and raises PropertyChanged only when
 * a setter stores a different value. Strings are compared ordinally and doubles with ==, so NaN
 * coordinates raise the event on every assignment.
 */
using System;
using System.ComponentModel;

namespace SyteTra.Core.Models
{
	/// <summary>
	/// Tides Response Data
	/// </summary>

    public class TideStation : INotifyPropertyChanged
    {
        String _id;
        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                // An ordinal match skips the event, and null over null counts as equal.
                if (String.Equals(_id, value, StringComparison.Ordinal)) return;
                _id = value;
                OnPropertyChanged("id");
            }
        }

        Double _latitude;
        public double latitude
        {
            get
            {
                return _latitude;
            }
            set
            {
                // Under ==, NaN is never equal to itself, so assigning NaN always notifies.
                if (_latitude == value) return;
                _latitude = value;
                OnPropertyChanged("latitude");
            }
        }

        Double _longitude;
        public double longitude
        {
            get
            {
                return _longitude;
            }
            set
            {
                if (_longitude == value) return;
                _longitude = value;
                OnPropertyChanged("longitude");
            }
        }

        String _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged("name");
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// The field behind the event is marked NonSerialized, so subscribers are not serialized
        /// with the station.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) { if (PropertyChanged != null) PropertyChanged(this, eventArgs); }
        /// <summary>
        /// The string must match a property name exactly for listeners that filter by name.
        /// </summary>
        void OnPropertyChanged(string propertyName) { OnPropertyChanged(new PropertyChangedEventArgs(propertyName)); }
        #endregion
    }
}
