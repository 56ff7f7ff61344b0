/*
 * Holds one customer's license record as bindable state. Every settable property keeps a private
 * backing field and, on change, raises PropertyChanged with its own name through
 * OnPropertyChanged. Each setter first compares the old and new value and returns early when they
 * match, so assigning the same value again sends no notification. Id, Name and Address carry
 * explicit JSON names, while the other properties keep their member names under Newtonsoft
 * defaults. LicenseInfo is a separate plain record with no notifications, held in the Licenses
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace SyteTra.Core.Models
{
    // ReSharper disable once InconsistentNaming
    public class CustomerLicense : BaseLicenseObject, INotifyPropertyChanged
    {
        private byte[] _LicenseImageData;
        public byte[] LicenseImageData
        {
            get
            {
                return _LicenseImageData;
            }
            set
            {
                // object.Equals on arrays compares references, so a new array with identical bytes
                // still counts as a change and raises the event, while changing bytes inside the
                // current array raises nothing.
                if (Equals(_LicenseImageData, value)) return;
                _LicenseImageData = value;
                OnPropertyChanged();
            }
        }

        private int _Id;
        /// <summary>
        /// Mapped to the JSON key customerid instead of the member name Id.
        /// </summary>
        [JsonProperty("customerid")]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id == value) return;
                _Id = value;
                OnPropertyChanged();
            }
        }

        private string _Name;
        [JsonProperty("name")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Ordinal comparison, so a change only in letter case, such as Smith to SMITH,
                // counts as a change and notifies.
                if (string.Equals(_Name, value, StringComparison.Ordinal)) return;
                _Name = value;
                OnPropertyChanged();
            }
        }

        private string _Address;
        [JsonProperty("address")]
        public string Address
        {
            get
            {
                return _Address;
            }
            set
            {
                if (string.Equals(_Address, value, StringComparison.Ordinal)) return;
                _Address = value;
                OnPropertyChanged();
            }
        }

        private List<LicenseInfo> _Licenses;
        public List<LicenseInfo> Licenses
        {
            get
            {
                return _Licenses;
            }
            set
            {
                // Reference check only: adding or removing items in the current list raises
                // nothing, and only assigning a different list instance does.
                if (Equals(_Licenses, value)) return;
                _Licenses = value;
                OnPropertyChanged();
            }
        }

        private bool _ReminderRegistered;
        public bool ReminderRegistered
        {
            get
            {
                return _ReminderRegistered;
            }
            set
            {
                if (_ReminderRegistered == value) return;
                _ReminderRegistered = value;
                OnPropertyChanged();
            }
        }

        private bool _IsIndividual;
        public bool IsIndividual
        {
            get
            {
                return _IsIndividual;
            }
            set
            {
                if (_IsIndividual == value) return;
                _IsIndividual = value;
                OnPropertyChanged();
            }
        }

        private bool _HasHardCard;
        public bool HasHardCard
        {
            get
            {
                return _HasHardCard;
            }
            set
            {
                if (_HasHardCard == value) return;
                _HasHardCard = value;
                OnPropertyChanged();
            }
        }

        private int? _HardCardTypeID;
        public int? HardCardTypeID
        {
            get
            {
                return _HardCardTypeID;
            }
            set
            {
                // Static Equals on int?: null to null counts as unchanged, null to 3 or 3 to null
                // is a change, and 3 to 3 is not.
                if (Equals(_HardCardTypeID, value)) return;
                _HardCardTypeID = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Captured once from the local clock when the instance is constructed. With no setter it
        /// never changes through this property and raises no notification.
        /// </summary>
        public DateTime SaveDate { get; } = DateTime.Now;

        public CustomerLicense() {}
        
        
        // Events and Event Triggers
        [field: NonSerialized()] public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills eventArgs with the calling property's name, so each setter calls
        /// this without arguments. The null-conditional invoke skips raising when nobody is
        /// subscribed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string eventArgs = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(eventArgs));
        }
    }

    // ReSharper disable once InconsistentNaming
    public class LicenseInfo
    {
        public string Description { get; set; }
        public string LicenseNumber { get; set; }
        public string Duration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime? StartDate2 { get; set; }
        public DateTime? ExpirationDate2 { get; set; }
        public string FirstDateSet { get; set; }
        public string SecondDateSet { get; set; }
        public string ExpirationDateString { get; set; }
        public string IsExpired { get; set; }
    }
}
