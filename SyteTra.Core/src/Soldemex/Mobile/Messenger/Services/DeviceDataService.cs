/*
 * Builds a DeviceData snapshot from the device-info plugin and logs it at debug level. The
 * fingerprint comes from app settings if one is already stored. Otherwise it is taken from the
 * plugin Id, or from a generated app id, and then saved.
 */
using System;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Settings;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;

namespace Soldemex.Mobile.Messenger.Services
{
	public class DeviceDataService : IDeviceDataService
	{
		private const string LogSource = "DVC_SVC";

		public DeviceData DeviceData { get; private set; }

		internal readonly IDeviceInfo DeviceInfoPlugin;
		internal readonly ILogService LogService;
		internal readonly DeviceTokenDelegate GetDeviceToken;

		internal delegate string DeviceTokenDelegate();

		public DeviceDataService(IDeviceInfo deviceInfoPlugin, ILogService logService)
		{
			DeviceInfoPlugin = deviceInfoPlugin;
			LogService = logService;
		}

		public DeviceData GetDeviceInfo()
		{
			var fingerprint = GetDeviceFingerprint();

			var deviceData = new DeviceData
			{
				DeviceDescription = DeviceInfoPlugin.Model,
				DeviceFingerprint = fingerprint,
				DeviceToken = GetDeviceToken?.Invoke(),
				OsVersion = DeviceInfoPlugin.Version
			};

			LogService.LogDebug(LogSource, deviceData.ToFullString(), null);

			return deviceData;
		}

		private string GetDeviceFingerprint()
		{
			string deviceFingerprint = null;

			try
			{
				deviceFingerprint = CrossSettings.Current.GetValueOrDefault("DeviceFingerprint", (string) null);
				// A stored non-blank value is returned first, so the fingerprint stays the same
				// across calls and restarts.
				if (!string.IsNullOrWhiteSpace(deviceFingerprint))
					return deviceFingerprint;

				deviceFingerprint = !string.IsNullOrWhiteSpace(DeviceInfoPlugin.Id)
						? DeviceInfoPlugin.Id
						: DeviceInfoPlugin.GenerateAppId();

				// Saving here makes the next call return this value instead of reading or
				// generating a new one.
				CrossSettings.Current.AddOrUpdateValue("DeviceFingerprint", deviceFingerprint);
			}
			catch (Exception ex)
			{
				// Failures are logged and swallowed. The method then returns whatever was read so
				// far, possibly null.
				LogService.LogHigh(LogSource, "Exception", ex);
			}

			return deviceFingerprint;
		}
	}
}
