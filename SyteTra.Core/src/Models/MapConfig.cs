/*
 * Holds the starting view and data-source settings for a map screen as bindable state built on
 * Xamarin.Forms.Maps types. Each setter compares the new value with its backing field and returns
 * early when they are equal. Otherwise it stores the value and raises PropertyChanged, with the
 * property's name supplied by CallerMemberName. Value-typed settings use ==, string settings use
 * ordinal comparison and the item list uses reference equality. No property depends on another, so
 * they can be set in any order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Models
{
    public class MapConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// Compared with Position's == operator, so assigning the same coordinates again raises
        /// nothing. Until assigned, the field holds the default Position value.
        /// </summary>
        private Position _StartingLocation;
        public Position StartingLocation
        {
            get
            {
                return _StartingLocation;
            }
            set
            {
                if (_StartingLocation == value) return;
                _StartingLocation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Plain integer with no range check, so zero and negative values are stored and announced
        /// like any other.
        /// </summary>
        private int _StartingViewDistance;
        public int StartingViewDistance
        {
            get
            {
                return _StartingViewDistance;
            }
            set
            {
                if (_StartingViewDistance == value) return;
                _StartingViewDistance = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The enum is compared with ==, and the field holds the enum's zero value until it is set.
        /// </summary>
        private MapType _Type;
        public MapType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if (_Type == value) return;
                _Type = value;
                OnPropertyChanged();
            }
        }

        private string _DataFile;
        public string DataFile
        {
            get
            {
                return _DataFile;
            }
            set
            {
                // Ordinal comparison means a value that differs only by letter case counts as a
                // change and notifies.
                if (string.Equals(_DataFile, value, StringComparison.Ordinal)) return;
                _DataFile = value;
                OnPropertyChanged();
            }
        }

        private string _PageTitle;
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

        private string _JsonListName;
        public string JsonListName
        {
            get
            {
                return _JsonListName;
            }
            set
            {
                if (string.Equals(_JsonListName, value, StringComparison.Ordinal)) return;
                _JsonListName = value;
                OnPropertyChanged();
            }
        }

        private string _TitleFieldName;
        public string TitleFieldName
        {
            get
            {
                return _TitleFieldName;
            }
            set
            {
                if (string.Equals(_TitleFieldName, value, StringComparison.Ordinal)) return;
                _TitleFieldName = value;
                OnPropertyChanged();
            }
        }

        private string _DescriptionFieldName;
        public string DescriptionFieldName
        {
            get
            {
                return _DescriptionFieldName;
            }
            set
            {
                if (string.Equals(_DescriptionFieldName, value, StringComparison.Ordinal)) return;
                _DescriptionFieldName = value;
                OnPropertyChanged();
            }
        }

        private List<MapListItem> _ListPageItems;
        public List<MapListItem> ListPageItems
        {
            get
            {
                return _ListPageItems;
            }
            set
            {
                // Reference equality: editing items inside the current list notifies nothing, and
                // only assigning another list instance raises the event.
                if (Equals(_ListPageItems, value)) return;
                _ListPageItems = value;
                OnPropertyChanged();
            }
        }

        private bool _IsShowingUser;
        public bool IsShowingUser
        {
            get
            {
                return _IsShowingUser;
            }
            set
            {
                // Assigning the current value again is ignored without notifying.
                if (_IsShowingUser == value) return;
                _IsShowingUser = value;
                OnPropertyChanged();
            }
        }

        public MapConfig() {}
        
        
        
        // Events and Event Triggers
        [field: NonSerialized()] public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the caller's property name, and does nothing when no handler
        /// is attached.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string eventArgs = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(eventArgs));
        }
    }
}
