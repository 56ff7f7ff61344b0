/*
 * Holds one stored license entry as bindable state, alongside a plain summary class without
 * notifications. Every setter compares the new value with its backing field and returns early when
 * they are equal. Otherwise it stores the value and raises PropertyChanged. The customerId and
 * Name setters also raise it for the computed NameWithId, before their own name, because
 * NameWithId is built from both. StoredLicenseMini carries a similar subset of fields, but there
 * NameWithId is a settable string rather than computed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SyteTra.Core.Models
{
    // ReSharper disable once InconsistentNaming
    public class StoredLicense : INotifyPropertyChanged
    {
        private string _customerId;
        public string customerId
        {
            get
            {
                return _customerId;
            }
            set
            {
                if (string.Equals(_customerId, value, StringComparison.Ordinal)) return;
                _customerId = value;
                // Raised after the field is assigned, so handlers reading NameWithId see the new
                // id. Without this line, bindings on NameWithId would keep showing the old text.
                OnPropertyChanged(nameof(NameWithId));
                OnPropertyChanged();
            }
        }

        private bool _isPrimaryUser;
        public bool isPrimaryUser
        {
            get
            {
                return _isPrimaryUser;
            }
            set
            {
                if (_isPrimaryUser == value) return;
                _isPrimaryUser = value;
                OnPropertyChanged();
            }
        }

        private string _licenseLabel;
        public string licenseLabel
        {
            get
            {
                return _licenseLabel;
            }
            set
            {
                if (string.Equals(_licenseLabel, value, StringComparison.Ordinal)) return;
                _licenseLabel = value;
                OnPropertyChanged();
            }
        }

        private string _licenseText;
        public string licenseText
        {
            get
            {
                return _licenseText;
            }
            set
            {
                if (string.Equals(_licenseText, value, StringComparison.Ordinal)) return;
                _licenseText = value;
                OnPropertyChanged();
            }
        }

        private string _licenseId;
        public string licenseId
        {
            get
            {
                return _licenseId;
            }
            set
            {
                if (string.Equals(_licenseId, value, StringComparison.Ordinal)) return;
                _licenseId = value;
                OnPropertyChanged();
            }
        }

        private string _licenseData;
        public string licenseData
        {
            get
            {
                return _licenseData;
            }
            set
            {
                // Kept as a string and compared ordinally, so any difference at the character
                // level counts as a change.
                if (string.Equals(_licenseData, value, StringComparison.Ordinal)) return;
                _licenseData = value;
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
                // Static Equals on int?: null to null is unchanged, while null to 5 or 5 to 7 is a
                // change.
                if (Equals(_HardCardTypeID, value)) return;
                _HardCardTypeID = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Stored independently of HasHardCard: setting it neither touches nor checks the other
        /// hard card fields.
        /// </summary>
        private bool _HardCardDisplayDefault;
        public bool HardCardDisplayDefault
        {
            get
            {
                return _HardCardDisplayDefault;
            }
            set
            {
                if (_HardCardDisplayDefault == value) return;
                _HardCardDisplayDefault = value;
                OnPropertyChanged();
            }
        }

        private string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (string.Equals(_Name, value, StringComparison.Ordinal)) return;
                _Name = value;
                // Same reason as in customerId: NameWithId depends on Name, so its listeners must
                // hear of the change too.
                OnPropertyChanged(nameof(NameWithId));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to Production until assigned, and any string, null included, can replace it.
        /// </summary>
        private string _EnvironmentAdded = "Production";
        public string EnvironmentAdded
        {
            get
            {
                return _EnvironmentAdded;
            }
            set
            {
                if (string.Equals(_EnvironmentAdded, value, StringComparison.Ordinal)) return;
                _EnvironmentAdded = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Built on every read and never stored: Name Ann and customerId 42 give "Ann: 42". A null
        /// part becomes empty, so a null Name gives ": 42".
        /// </summary>
        public string NameWithId => $"{Name}: {customerId}";

        public StoredLicense() {}
        
        // Events and Event Triggers
        [field: NonSerialized()] public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the setter's property name when no argument is given, and the
        /// explicit nameof(NameWithId) calls go through this same path.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string eventArgs = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(eventArgs));
        }
    }
    
    /// <summary>
    /// Plain holder without change notifications. Its NameWithId is an ordinary settable string
    /// that does not recompute from CustomerId, and unlike StoredLicense it carries an integer Id.
    /// </summary>
    public class StoredLicenseMini
    {
        public int Id { get; set; }
        public string CustomerId { get; set; }
        public string NameWithId { get; set; }
        public bool IsIndividual { get; set; }
        public bool HasHardCard { get; set; }
    }
}
