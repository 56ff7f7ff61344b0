/*
 * Holds one location's data (id, title, description, link, latitude, longitude and a command) as
 * bindable state. Every setter compares the new value with its backing field and returns early
 * when they are equal. Otherwise it stores the value and raises PropertyChanged with the
 * property's name through OnPropertyChanged, so listeners hear only real changes. No property
 * depends on another, so setters can run in any order.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using SyteTra.Core.Interfaces;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.ViewModels
{
    public class LocationViewModel : ILocationViewModel, INotifyPropertyChanged
    {
        private int _id;
        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        private ICommand _command;
        public ICommand Command
        {
            get => _command;
            set
            {
                // object.Equals treats two nulls as equal and otherwise calls the command's own
                // Equals.
                if (object.Equals(_command, value))
                    return;

                _command = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Command)));
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                // string.Equals is ordinal and case-sensitive, so changing "Park" to "park" still
                // raises the event, while null to null does not.
                if (string.Equals(_description,value))
                    return;

                _description = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Description)));
            }
        }

        private double _latitude;
        public double Latitude
        {
            get => _latitude;
            set
            {
                // With double equality, NaN never equals NaN, so setting NaN again raises the
                // event every time; 0.0 equals -0.0, so flipping the sign of zero is ignored.
                if (_latitude == value)
                    return;

                _latitude = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Latitude)));
            }
        }

        private double _longitude;
        public double Longitude
        {
            get => _longitude;
            set
            {
                if (_longitude == value)
                    return;

                _longitude = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Longitude)));
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value))
                    return;

                _title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        private string _link;
        public string Link
        {
            get => _link;
            set
            {
                if (string.Equals(_link, value))
                    return;

                _link = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Link)));
            }
        }

        /// <summary>
        /// Targets the event's hidden delegate field, so subscribers are left out when the object
        /// is serialized.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            var changed = this.PropertyChanged;
            if (changed != null)
                changed(this, eventArgs);
        }

    }
}
