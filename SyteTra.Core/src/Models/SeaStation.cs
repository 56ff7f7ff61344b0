/*
 * Holds one sea station's identifier, coordinates, link and description, and raises
 * PropertyChanged only when a setter stores a value that differs from the current one. Strings are
 * compared ordinally and doubles with ==, so repeating the same assignment stays silent, while a
 * NaN coordinate is reported on every assignment.
 */
using System;
using System.ComponentModel;

namespace SyteTra.Core.Models
{
	/// <summary>
	/// Sea Station Response Data
	/// </summary>

    public class SeaStation : INotifyPropertyChanged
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
                // Ordinal comparison, so ids that differ only in case count as different;
                // assigning null over null raises nothing.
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
                // NaN never equals itself under ==, so assigning NaN always raises the event.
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

        String _link;
        public string link
        {
            get
            {
                return _link;
            }
            set
            {
                // The link is stored and compared as plain text and is never parsed here.
                if (String.Equals(_link, value, StringComparison.Ordinal)) return;
                _link = value;
                OnPropertyChanged("link");
            }
        }

        String _description;
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                if (String.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged("description");
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Keeps subscribed handlers out of serialization done by serializers that honor
        /// NonSerialized.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) { if (PropertyChanged != null) PropertyChanged(this, eventArgs); }
        /// <summary>
        /// Names passed here must match the property names exactly for listeners that filter by
        /// name.
        /// </summary>
        void OnPropertyChanged(string propertyName) { OnPropertyChanged(new PropertyChangedEventArgs(propertyName)); }
        #endregion
    }
}
