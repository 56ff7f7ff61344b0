// Stand-in for Xamarin.iOS UIKit and Foundation (iOS platform API compiled into the shared code):
// only reached behind iOS runtime checks, so never on the Android stand-in phone. URLs opened are
// handed out to the phone (Phone.HandOut); user defaults are kept in memory; alerts show nothing.
using System;
using System.Collections.Generic;

namespace Foundation
{
    public class NSUrl
    {
        public NSUrl(string urlString) => AbsoluteString = urlString;

        internal string AbsoluteString { get; }
    }

    public class NSUserDefaults
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

        public void SetString(string value, string defaultName) => _values[defaultName] = value;
    }
}

namespace UIKit
{
    public class UIApplication
    {
        public static UIApplication SharedApplication { get; } = new UIApplication();

        public bool CanOpenUrl(Foundation.NSUrl url) => Uri.IsWellFormedUriString(url.AbsoluteString, UriKind.Absolute);

        public bool OpenUrl(Foundation.NSUrl url)
        {
            if (!CanOpenUrl(url)) return false;
            PhoneState.Phone.HandOut(url.AbsoluteString);
            return true;
        }
    }

    public class UIAlertViewDelegate
    {
    }

    public class UIAlertView
    {
        public UIAlertView(string title, string message, UIAlertViewDelegate del, string cancelButtonTitle)
        {
        }

        // No iOS alert surface exists on the stand-in phone.
        public void Show()
        {
        }
    }
}
