/*
 * Registers this device's push token with a remote endpoint for a customer id, and backfills that
 * registration for stored licenses not yet marked as registered. Both public methods first check
 * connectivity and call RefreshConfig, which re-reads the registration URL from config and the
 * saved device token from settings. RegisterDeviceForPastLicenseSyncs calls
 * RegisterDeviceForCustomerId once per unregistered license. It marks and saves a license only
 * when that call returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Utilities;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Settings;
using Xamarin.Forms;

namespace SyteTra.Core.Services
{
	public class NotificationService : INotificationService, System.ComponentModel.INotifyPropertyChanged
	{
        private IConfigService _configService;
        private ILicenseService _licenseService;

        private string _deviceToken;
        private string _registrationUrl;
        private bool isConfigured;

        public bool IsConfigured
        {
            get { return isConfigured; }
            set
            {
                // Raises PropertyChanged only on an actual change, so repeated refreshes with a
                // URL present notify listeners once.
                if (isConfigured != value)
                {
                    isConfigured = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("IsConfigured"));
                }
            }
        }
        
        public NotificationService (IConfigService configService, ILicenseService licenseService)
        {
            _configService = configService;
            _licenseService = licenseService;
            RefreshConfig();
		}

        public async Task<bool> RegisterDeviceForCustomerId(string deviceToken, string deviceType, int customerId)
        {
            if (!CrossConnectivity.Current.IsConnected) return false;

            RefreshConfig();
            // A missing registration URL counts as success (true), not failure, so callers do not
            // treat it as an error.
            if (!IsConfigured) return true;
            // Only zero is rejected here; negative ids pass through to the request.
            if (string.IsNullOrWhiteSpace(deviceToken) || customerId == 0) return false;

            var data = new JObject();
            data.Add("deviceToken", deviceToken);
            data.Add("deviceType", deviceType);
            data.Add("customerId", customerId);

            try
            {
                var json = JsonConvert.SerializeObject(data);                
                // The response is not inspected. Only a thrown exception turns the result into
                // false, after it is reported to App Center.
                await new WebUtilities().MakeWebRequest(_registrationUrl, json, _configService.Config.AuthString);

                return true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            return false;
        }

        public async Task RegisterDeviceForPastLicenseSyncs()
        {
            if (!CrossConnectivity.Current.IsConnected) return;

            RefreshConfig();
            if (!IsConfigured || string.IsNullOrWhiteSpace(_deviceToken)) return;

            var storedLicenses = await _licenseService.GetExistingLicenses();
            var unregisteredLicenses = storedLicenses?.Where(x => !x.ReminderRegistered).ToList();
            if (unregisteredLicenses == null || unregisteredLicenses.Count <= 0) return;

            foreach (var license in unregisteredLicenses)
            {
                var customerId = -1;
                // Licenses whose customerId is not an integer are skipped and stay unregistered,
                // so they are retried on every later call.
                if (!int.TryParse(license.customerId, out customerId)) continue;

                var success = await RegisterDeviceForCustomerId(_deviceToken, Device.RuntimePlatform.ToString(), customerId);
                if (!success) continue;

                license.ReminderRegistered = true;
                await _licenseService.UpdateLicense(license);
            }
        }

        private void RefreshConfig()
        {
            _registrationUrl = _configService.Config.GetUrl("DEVICEREGISTRATIONURL");
            if (!string.IsNullOrWhiteSpace(_registrationUrl))
            {
                // No branch sets IsConfigured back to false. Once a URL has been seen, a later
                // blank URL leaves the service configured with an empty _registrationUrl.
                IsConfigured = true;
            }

            if (IsConfigured)
            {
                // Returns null when no token has been saved, which makes
                // RegisterDeviceForPastLicenseSyncs exit early.
                _deviceToken = CrossSettings.Current.GetValueOrDefault("DeviceToken", (string)null);
            }
        }

        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate first means a subscriber removed after the null check cannot
            // cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #endregion
    }
}
