/*
 * A bindable model for a card, holding a customer id, front and back images, which side is shown,
 * several text fields and a barcode view. Every setter returns early when the value is unchanged,
 * comparing strings ordinally and other values with Equals. Otherwise it raises PropertyChanged
 * with the property's name. The event's add and remove use compare-and-swap loops so that
 * concurrent subscribers do not overwrite each other, and OnPropertyChanged reads the handler once
 * before invoking it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Xamarin.Forms;

namespace SyteTra.Core.Models
{
    public class HardCard : INotifyPropertyChanged
    {
        int customerId;
        ImageSource hardCardFront;
        ImageSource hardCardBack;
        bool showFront;
        string customerName;
        string customerDetails;
        string licenseDetails;
        string expirationDetails;
        string renewDetails;
        string customerInfo;
        /// <summary>
        /// Holds a ZXing barcode view control itself, not the barcode's data.
        /// </summary>
        ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode;

        public int CustomerId
        {
            get { return customerId; }

            set
            {
                // The early return means bindings hear only about real changes.
                if (customerId == value) return;

                customerId = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CustomerId)));
            }
        }

        public ImageSource HardCardFront
        {
            get { return hardCardFront; }

            set
            {
                // Uses object.Equals, so two image sources count as the same only if the type's
                // Equals says so; otherwise they are compared by reference.
                if (Equals(hardCardFront, value)) return;

                hardCardFront = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HardCardFront)));
            }
        }

        public ImageSource HardCardBack
        {
            get { return hardCardBack; }

            set
            {
                if (Equals(hardCardBack, value)) return;

                hardCardBack = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HardCardBack)));
            }
        }

        public bool ShowFront
        {
            get { return showFront; }

            set
            {
                if (showFront == value) return;

                showFront = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowFront)));
            }
        }

        public string CustomerName
        {
            get { return customerName; }

            set
            {
                // Ordinal comparison treats a change of letter case as a change, and null equal to
                // null, so no event fires in that case.
                if (String.Equals(customerName, value, StringComparison.Ordinal)) return;

                customerName = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CustomerName)));
            }
        }

        public string CustomerDetails
        {
            get { return customerDetails; }

            set
            {
                if (String.Equals(customerDetails, value, StringComparison.Ordinal)) return;

                customerDetails = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CustomerDetails)));
            }
        }

        public string LicenseDetails
        {
            get { return licenseDetails; }

            set
            {
                if (String.Equals(licenseDetails, value, StringComparison.Ordinal)) return;

                licenseDetails = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LicenseDetails)));
            }
        }

        public string ExpirationDetails
        {
            get { return expirationDetails; }

            set
            {
                if (String.Equals(expirationDetails, value, StringComparison.Ordinal)) return;

                expirationDetails = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExpirationDetails)));
            }
        }

        public string RenewDetails
        {
            get { return renewDetails; }

            set
            {
                if (String.Equals(renewDetails, value, StringComparison.Ordinal)) return;

                renewDetails = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RenewDetails)));
            }
        }

        public string CustomerInfo
        {
            get { return customerInfo; }

            set
            {
                if (String.Equals(customerInfo, value, StringComparison.Ordinal)) return;

                customerInfo = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CustomerInfo)));
            }
        }

        public ZXing.Net.Mobile.Forms.ZXingBarcodeImageView Barcode
        {
            get { return barcode; }

            set
            {
                if (Equals(barcode, value)) return;

                barcode = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Barcode)));
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Keeps subscribed handlers out of binary serialization of this object.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Replaces the field-like event with explicit accessors so that updates are atomic.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler2, handler = propertyChanged;

                do
                {
                    handler2 = handler;

                    // Delegates are immutable, so a new combined delegate is built.
                    // CompareExchange stores it only if the field still holds handler2, and
                    // returns what was there. If another thread changed the field in between, the
                    // loop retries with the fresh value.
                    handler = Interlocked.CompareExchange(ref propertyChanged, handler2 + value, handler2);
                }
                while (handler != handler2);
            }

            remove
            {
                PropertyChangedEventHandler handler2, handler = propertyChanged;

                do
                {
                    handler2 = handler;

                    // Removing a handler that is not subscribed leaves the delegate unchanged, and
                    // removing the last one leaves null.
                    handler = Interlocked.CompareExchange(ref propertyChanged, handler2 - value, handler2);
                }
                while (handler != handler2);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The local copy keeps a concurrent remove from clearing the handler between the null
            // check and the call.
            PropertyChangedEventHandler handler = propertyChanged;

            handler?.Invoke(this, eventArgs);
        }

        #endregion INotifyPropertyChanged
    }
}
