/*
 * Holds the values that describe one entry of a list page (its name, page type, icon, link and
 * back-navigation options) and raises PropertyChanged when any of them changes. Setters skip the
 * event when the new value equals the stored one, using ordinal comparison for strings and == for
 * the enum and the booleans. Each setter passes prebuilt args from Details. Subscriber handling
 * works as in the menu item model: a compare-and-swap loop for add and remove, and a single read
 * of the field before raising.
 */
using System;
using System.ComponentModel;
using ZXing.Mobile;
using Newtonsoft.Json;
using System.Collections.Generic;
using SyteTra.Core.Enums;

namespace SyteTra.Core.Models
{
    public class ListPageItem : INotifyPropertyChanged
    {
        private string _name;
        private SyteTraPageType _type;
        private string _icon;
        private string _link;
        /// <summary>
        /// Starts as true, so a new item shows the back option unless this is set to false;
        /// assigning true to a new item raises no event.
        /// </summary>
        private bool _showPageBack = true;
        private string _backTitle;
        private string _targetType;
        private string _text;
        private bool _openinBrowser;

        public string Name
        {
            get { return _name; }
            set
            {
                // The comparison is case-sensitive, so a change in letter case alone still counts
                // as a change and raises the event.
                if (string.Equals(_name, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;
                OnPropertyChanged(Details.Name);
            }
        }
        public SyteTraPageType Type
        {
            get { return _type; }
            set
            {
                // Enum equality compares the underlying values, so reassigning the current page
                // type is ignored.
                if (_type == value)
                {
                    return;
                }
                _type = value;
                OnPropertyChanged(Details.Type);
            }
        }
        public string Icon
        {
            get { return _icon; }
            set
            {
                if (string.Equals(_icon, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _icon = value;
                OnPropertyChanged(Details.Icon);
            }
        }
        public string Link
        {
            get { return _link; }
            set
            {
                if (string.Equals(_link, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _link = value;
                OnPropertyChanged(Details.Link);
            }
        }
        public bool ShowPageBack
        {
            get { return _showPageBack; }
            set
            {
                if (_showPageBack == value)
                {
                    return;
                }
                _showPageBack = value;
                OnPropertyChanged(Details.ShowPageBack);
            }
        }
        public string BackTitle
        {
            get { return _backTitle; }
            set
            {
                if (string.Equals(_backTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _backTitle = value;
                OnPropertyChanged(Details.BackTitle);
            }
        }
        public string TargetType
        {
            get { return _targetType; }
            set
            {
                if (string.Equals(_targetType, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _targetType = value;
                OnPropertyChanged(Details.TargetType);
            }
        }
        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _text = value;
                OnPropertyChanged(Details.Text);
            }
        }
        public bool OpeninBrowser
        {
            get { return _openinBrowser; }
            set
            {
                // The field starts as false, so on a new item only setting it to true raises the
                // event.
                if (_openinBrowser == value)
                {
                    return;
                }
                _openinBrowser = value;
                OnPropertyChanged(Details.OpeninBrowser);
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Keeps the subscriber list out of serialization by formatters that honor this attribute.
        /// </summary>
        [field: NonSerialized()]
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Snapshot, combine, then publish only if the field is unchanged. If another
                // thread added or removed a handler in between, CompareExchange returns that newer
                // list, which differs from the snapshot, and the loop retries with it.
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                // Uses the same retry loop with Delegate.Remove; removing the last subscriber
                // leaves the field null.
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, handler3, handler2);
                } while (handler != handler2);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The single read guards against a concurrent remove nulling the field between the
            // check and the invoke.
            PropertyChangedEventHandler changed = propertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }

        #endregion
    }
}
