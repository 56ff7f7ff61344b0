/*
 * Models the biometric login exchange: BiometricsModel holds the device and customer IDs and
 * raises PropertyChanged when either changes, and the request and response types carry plain
 * values. Property casing varies between types, which matters to any serializer matching by name.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace SyteTra.Core.Models
{
    public class BiometricsModel : INotifyPropertyChanged
    {
        private string _device_id;

        private string _customer_id;

        public string DeviceId
        {
            get { return _device_id; }
            set
            {
                // Ordinal comparison skips identical values, so no event fires; each setter
                // reports under its own MTConstants member.
                if (System.String.Equals(_device_id, value, System.StringComparison.Ordinal))
                    return;

                _device_id = value;
                RaisePropertyChanged(MTConstants.DeviceId);
            }
        }

        public string CustomerID
        {
            get { return _customer_id; }
            set
            {
                if (System.String.Equals(_customer_id, value, System.StringComparison.Ordinal))
                    return;

                _customer_id = value;
                RaisePropertyChanged(MTConstants.CustomerID);
            }
        }

        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the handler first means a subscriber removed by another thread between the
            // check and the call cannot cause a null reference.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, eventArgs);
            }
        }
    }

    public class BiometricsResponseModel
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Typed as string here, whereas LoginTokenResponse.isSuccess is a bool.
        /// </summary>
        public string isSuccess { get; set; }
    }

    public class LoginTokenRequest
    {
        public string CustomerId { get; set; }

        public string DeviceId { get; set; }

        public string RequestingUrl { get; set; }
    }

    public class LoginTokenResponse
    {
        /// <summary>
        /// An int, while LoginTokenRequest.CustomerId is a string, so values need converting
        /// between the two.
        /// </summary>
        public int customerId { get; set; }
        
        public string loginToken { get; set; }
                
        public string ErrorMessage { get; set; }

        public bool isSuccess { get; set; }
    }

    public class BiometricsResponse
    {
        public string sessionToken { get; set; }
    }
}
