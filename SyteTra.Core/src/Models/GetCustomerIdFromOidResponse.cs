/*
 * Carries a customer ID read from a JSON response and raises PropertyChanged whenever that ID
 * actually changes.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace SyteTra.Core.Models
{
    public class GetCustomerIdFromOidResponse : INotifyPropertyChanged
    {
        private string _customerId;

        [JsonProperty("CustomerID")]
        public string CustomerId
        {
            get { return _customerId; }
            set
            {
                // Ordinal comparison: setting the same text, or null over null, returns early and
                // raises no event.
                if (String.Equals(_customerId, value, StringComparison.Ordinal))
                    return;

                _customerId = value;
                RaisePropertyChanged(MTConstants.CustomerId);
            }
        }

        /// <summary>
        /// Keeps the event's backing field out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, eventArgs);
        }
    }
}
