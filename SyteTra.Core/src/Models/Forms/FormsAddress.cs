/*
 * Holds a postal address for form binding (two street lines, city, zip and a separate Plus4 field)
 * and notifies listeners when any of them changes. Each setter stores the value and raises
 * PropertyChanged with that property's name only when the value really differs. The event's add
 * and remove accessors update the shared handler field without a lock, and OnPropertyChanged reads
 * that field once before invoking it.
 */
using System;
using System.ComponentModel;
using SyteTra.Core.Services;

namespace SyteTra.Core.Models.Forms
{
    public class FormsAddress : INotifyPropertyChanged
    {
        private string addr1;
        public string Addr1
        {
            get { return addr1; }
            set
            {
                // The static string.Equals is an ordinal, null-tolerant comparison: assigning the
                // same text again raises nothing, but switching between null and "" counts as a
                // change and does raise.
                if (string.Equals(addr1, value)) return;
                addr1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Addr1)));
            }
        }

        private string addr2;
        public string Addr2
        {
            get { return addr2; }
            set
            {
                if (string.Equals(addr2, value)) return;
                addr2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Addr2)));
            }
        }

        private string city;
        public string City
        {
            get { return city; }
            set
            {
                if (string.Equals(city, value)) return;
                city = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(City)));
            }
        }

        private string zip;
        public string Zip
        {
            get { return zip; }
            set
            {
                if (string.Equals(zip, value)) return;
                zip = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Zip)));
            }
        }

        private string plus4;
        public string Plus4
        {
            get { return plus4; }
            set
            {
                if (string.Equals(plus4, value)) return;
                plus4 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Plus4)));
            }
        }

        #region INotifyChanged Implementation
        /// <summary>
        /// Marks the handler field to be skipped by serializers that honour this attribute, so
        /// subscribed listeners are not written out with the address data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: each pass combines the handler into the last-read delegate and
            // tries to swap it in with Interlocked.CompareExchange, looping until the value read
            // back equals the combination just built, so a concurrent add or remove is retried
            // instead of overwritten.
            add
            {
                var propChanged = propertyChanged;
                PropertyChangedEventHandler newPropertyChanged;
                do
                {
                    newPropertyChanged = propChanged;
                    newPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(newPropertyChanged, value);
                    propChanged = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newPropertyChanged, propChanged);
                } while (propChanged != newPropertyChanged);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the field unchanged.
            remove
            {
                var propChanged = propertyChanged;
                PropertyChangedEventHandler newPropertyChanged;
                do
                {
                    newPropertyChanged = propChanged;
                    newPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(newPropertyChanged, value);
                    propChanged = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newPropertyChanged, propChanged);
                } while (propChanged != newPropertyChanged);
            }
        }
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the field to a local first means a concurrent remove that empties the field
            // between the null check and the call cannot produce a null invocation; handlers run
            // synchronously on the setter's thread.
            var propertyChanged = this.propertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, eventArgs);
            }
        }
        #endregion
    }
}
