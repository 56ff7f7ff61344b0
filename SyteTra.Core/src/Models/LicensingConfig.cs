/*
 * Holds display and behaviour settings for a licenses screen as bindable state, with defaults set
 * in the field initializers. Each setter compares the incoming value with its backing field and
 * returns early when they are equal. Otherwise it stores the value and raises PropertyChanged,
 * named after the property via CallerMemberName. IsRequired starts true and the other booleans
 * start false. SSNLabelText and EncryptionFormat start null, while the titles, header text and
 * filter string start with fixed values. Nothing in the class links one setting to another, so
 * each is read and written on its own.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SyteTra.Core.Models 
{
    public class LicensingConfig : INotifyPropertyChanged 
    {
        private bool _SyncPermits;    
        public bool SyncPermits
        {
            get 
            {
                return _SyncPermits;
            }
            set 
            {
                // Booleans are compared with ==, so assigning false to a fresh instance returns
                // here and raises nothing, because the field already holds false.
                if (_SyncPermits == value) return;
                _SyncPermits = value;
                OnPropertyChanged();
            }
        }

        private bool _CustomerIdSearch;
        public bool CustomerIdSearch
        {
            get 
            {
                return _CustomerIdSearch;
            }
            set 
            {
                if (_CustomerIdSearch == value) return;
                _CustomerIdSearch = value;
                OnPropertyChanged();
            }
        }
        
        private bool _UseMaskedDateControl;
        public bool UseMaskedDateControl
        {
            get 
            {
                return _UseMaskedDateControl;
            }
            set 
            {
                if (_UseMaskedDateControl == value) return;
                _UseMaskedDateControl = value;
                OnPropertyChanged();
            }
        }
        
        private bool _RequireLastName;
        public bool RequireLastName 
        {
            get 
            {
                return _RequireLastName;
            }
            set 
            {
                if (_RequireLastName == value) return;
                _RequireLastName = value;
                OnPropertyChanged();
            }
        }
        
        private string _SSNLabelText;
        public string SSNLabelText
        {
            get 
            {
                return _SSNLabelText;
            }
            set 
            {
                // This is an ordinal, case-sensitive match, and null against null counts as equal,
                // so setting null on a fresh instance raises no event.
                if (string.Equals(_SSNLabelText, value, StringComparison.Ordinal)) return;
                _SSNLabelText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This default is used until a caller assigns something else. The setter accepts any
        /// string, null included, without format checks.
        /// </summary>
        private string _BackgroundFilter = "#88FFFFFF";
        public string BackgroundFilter
        {
            get
            {
                return _BackgroundFilter;
            }
            set
            {
                if (string.Equals(_BackgroundFilter, value, StringComparison.Ordinal)) return;
                _BackgroundFilter = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// The only boolean here that starts true, so assigning true to a new instance returns
        /// early and notifies nobody.
        /// </summary>
        private bool _IsRequired = true;
        public bool IsRequired
        {
            get 
            {
                return _IsRequired;
            }
            set 
            {
                if (_IsRequired == value) return;
                _IsRequired = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Initial title text. As with the other string settings, a null assignment is stored and
        /// announced like any other value.
        /// </summary>
        private string _PageTitle = "My Licenses";
        public string PageTitle
        {
            get 
            {
                return _PageTitle;
            }
            set 
            {
                if (string.Equals(_PageTitle, value, StringComparison.Ordinal)) return;
                _PageTitle = value;
                OnPropertyChanged();
            }
        }
        
        private string _ButtonTitle = "Add Another License";
        public string ButtonTitle
        {
            get 
            {
                return _ButtonTitle;
            }
            set 
            {
                if (string.Equals(_ButtonTitle, value, StringComparison.Ordinal)) return;
                _ButtonTitle = value;
                OnPropertyChanged();
            }
        }
        
        private string _NoLicenseString = "No Licenses Added";
        public string NoLicenseString
        {
            get
            {
                return _NoLicenseString;
            }
            set
            {
                if (string.Equals(_NoLicenseString, value, StringComparison.Ordinal)) return;
                _NoLicenseString = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Long default header text. Any replacement, the empty string included, is stored exactly
        /// as given.
        /// </summary>
        private string _MyLicensesHeader = "Going Hunting / Fishing with a Friend or Family? Keep all licenses in one place! Click on the Add Licenses button below to add multiple licenses to your phone.";
        public string MyLicensesHeader
        {
            get
            {
                return _MyLicensesHeader;
            }
            set
            {
                if (string.Equals(_MyLicensesHeader, value, StringComparison.Ordinal)) return;
                _MyLicensesHeader = value;
                OnPropertyChanged();
            }
        }

        
        
        /// <summary>
        /// This flag is stored on its own: nothing in this class reads it or ties it to
        /// EncryptionFormat, so each of the two is set independently.
        /// </summary>
        private bool _EncryptBarcode;
        public bool EncryptBarcode
        {
            get 
            {
                return _EncryptBarcode;
            }
            set 
            {
                if (_EncryptBarcode == value) return;
                _EncryptBarcode = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Starts null and is compared ordinally, so values that differ only in letter case are
        /// treated as different and notify.
        /// </summary>
        private string _EncryptionFormat;
        public string EncryptionFormat
        {
            get 
            {
                return _EncryptionFormat;
            }
            set 
            {
                if (string.Equals(_EncryptionFormat, value, StringComparison.Ordinal)) return;
                _EncryptionFormat = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Leaves every field at its initializer value, so the defaults above are the starting
        /// state of each new instance.
        /// </summary>
        public LicensingConfig()
        {
        }
        

        // Events and Event Triggers
        [field: NonSerialized()] public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With CallerMemberName, each setter passes its own property name implicitly. The
        /// null-conditional call avoids raising when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string eventArgs = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(eventArgs));
        }
    }
}
