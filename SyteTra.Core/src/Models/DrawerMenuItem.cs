/*
 * Holds the display and navigation values of one menu entry and reports each change to listeners
 * through INotifyPropertyChanged. Every setter compares the new value with the stored one and
 * returns early when they match, so PropertyChanged fires only on a real change. The event args
 * come prebuilt from Details rather than being created on each change. Subscribers live in one
 * delegate field that a compare-and-swap loop updates, and OnPropertyChanged reads that field once
 * before invoking it, so adding, removing and raising can run on different threads.
 */
using System;
using System.ComponentModel;
using ZXing.Mobile;
using Newtonsoft.Json;
using System.Collections.Generic;
using SyteTra.Core.Enums;

namespace SyteTra.Core.Models
{
    public class DrawerMenuItem : INotifyPropertyChanged
    {
        private string _menuTitle;
        private string _backTitle;
        private int _tabNumber;
        private string _iconSource;
        private string _targetType;
        private string _pageTitle;
        private string _url;
        private string _text;
        private string _navigationUrl;

        public string MenuTitle
        {
            get { return _menuTitle; }
            set
            {
                // The ordinal comparison is case-sensitive and ignores culture, so changing "Home"
                // to "home" raises the event, while setting null over null does not.
                if (string.Equals(_menuTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _menuTitle = value;
                // Listeners receive whatever property name the shared args object from Details
                // carries, not a name built here.
                OnPropertyChanged(Details.MenuTitle);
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
        public int TabNumber
        {
            get { return _tabNumber; }
            set
            {
                // Plain integer equality, so setting the same tab number twice raises the event
                // only once.
                if (_tabNumber == value)
                {
                    return;
                }
                _tabNumber = value;
                OnPropertyChanged(Details.TabNumber);
            }
        }
        public string IconSource
        {
            get { return _iconSource; }
            set
            {
                if (string.Equals(_iconSource, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _iconSource = value;
                OnPropertyChanged(Details.IconSource);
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
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if (string.Equals(_pageTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _pageTitle = value;
                OnPropertyChanged(Details.PageTitle);
            }
        }
        public string Url
        {
            get { return _url; }
            set
            {
                if (string.Equals(_url, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _url = value;
                OnPropertyChanged(Details.Url);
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
        public string NavigationUrl
        {
            get { return _navigationUrl; }
            set
            {
                if (string.Equals(_navigationUrl, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _navigationUrl = value;
                OnPropertyChanged(Details.NavigationUrl);
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Keeps the subscriber list out of serialization by formatters that honor this attribute,
        /// so listeners are not written out with the item's data.
        /// </summary>
        [field: NonSerialized()]
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: take a snapshot, build a combined delegate, and publish it only
                // if the field still holds the snapshot. CompareExchange returns the value the
                // field held, so if another thread changed it in between, that value differs from
                // the snapshot and the loop retries with it. For example, threads A and B both
                // read null and B publishes h1 first; A's exchange then returns h1, so A repeats
                // the loop, combines h1 with its own handler and publishes both.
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
                // Uses the same retry loop as add, but with Delegate.Remove. Removing a handler
                // that is not subscribed leaves the list as it is, and removing the last handler
                // stores null.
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
            // Copying the field to a local means a concurrent remove that empties it between the
            // null check and the call cannot cause a null invocation. A handler removed after the
            // copy may still receive this one event.
            PropertyChangedEventHandler changed = propertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }

        #endregion
    }
}
