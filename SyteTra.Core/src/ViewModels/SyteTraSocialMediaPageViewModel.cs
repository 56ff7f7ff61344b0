/*
 * Backs the social-media page by showing the configured list of social items and background image,
 * and opens the matching link when a SocialButtonEvent carries one of those items. Email items
 * open a mailto link; other items resolve a URL from config by their key, preferring an
 * Android-specific entry on Android. A full-page "No Internet Connection" message is raised only
 * if the device is offline when the view model is built.
 */
#region Using
using System;
using System.Collections.Generic;
using Prism.Events;
using Xamarin.Forms;
using SyteTra.Core.Models;
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;
using Plugin.Connectivity;
using Prism.Commands;
#endregion

namespace SyteTra.Core.ViewModels
{
    public class SyteTraSocialMediaPageViewModel : ViewModelBase
    {
        #region Members

        #region Properties
        List<SocialItem> _items;
        public List<SocialItem> Items
        {
            get { return _items; }
            set {
                if (Object.Equals(_items, value)) { return; }
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        string _pageBackgroundImage;
        public string PageBackgroundImage
        {
            get { return _pageBackgroundImage; }
            set
            {
                // String.Equals compares text, so reassigning the same path raises no
                // PropertyChanged.
                if (String.Equals(_pageBackgroundImage, value)) { return; }
                _pageBackgroundImage = value;
                OnPropertyChanged(nameof(PageBackgroundImage));
            }
        }        
        #endregion
        private string LOG_SOURCE = "SOCIAL";
        #endregion
        private ILogService _logService;
        #region ctor
        public SyteTraSocialMediaPageViewModel(IConfigService configService, ILogService logService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            _logService = logService;
            Items = _configService.Config.SocialMediaData;
            PageBackgroundImage = _configService.Config.SocialMediaBackgroundImage;
            _logService.Track(LOG_SOURCE, "Social Media Page", null);

            // Connectivity is read once in the constructor, so regaining or losing a connection
            // later does not change the message. The button's command has an empty body.
            if (!CrossConnectivity.Current.IsConnected)
            {
                FullPageMessageTitle = "No Internet Connection";
                FullPageMessageText = "Sorry, this feature requires an internet connection.";
                FullPageMessageButtonText = "OK";
                FullPageMessageButtonCommand = new DelegateCommand(() => { });
                ShowingFullPageMessage = true;
            }
            // Subscribe
            _eventAggregator.GetEvent<SocialButtonEvent>().Subscribe(OnSocialMedia);
        }
        #endregion




        #region Page Events
        void OnSocialMedia(object obj)
        {
            // Event was fired with parameter -- use as 'settings' object
            SocialItem settings = obj as SocialItem;
            if (settings == null) { return; }

            if (Device.RuntimePlatform == Device.Android)
            {
                try
                {
                    // Email items build "mailto:" plus the item's EmailAddress instead of looking
                    // up a URL.
                    if (settings.UrlKey == "EMAIL")
                    {
                        Device.OpenUri(new Uri("mailto:" + settings.EmailAddress));
                    }
                    else
                    {
                        // For a key "KEY" this first looks up "KEY_ANDROID".
                        Device.OpenUri(new Uri(_configService.Config.GetUrl(settings.UrlKey + "_ANDROID")));
                    }
                }
                catch 
                {
                    // Any exception in the try block, such as a missing "_ANDROID" entry or an
                    // invalid Uri, falls back to the plain key's URL; for an EMAIL item this means
                    // looking up "EMAIL".
                    Device.OpenUri(new Uri(_configService.Config.GetUrl(settings.UrlKey)));
                }
            }
            else
            {
                if (settings.UrlKey == "EMAIL")
                {
                    Device.OpenUri(new Uri("mailto:" + settings.EmailAddress));
                }
                else
                {
                    // Off Android there is no fallback, so a failed lookup or Uri build propagates
                    // out of the handler.
                    Device.OpenUri(new Uri(_configService.Config.GetUrl(settings.UrlKey)));
                }
            }

        }
        #endregion
    }
}
