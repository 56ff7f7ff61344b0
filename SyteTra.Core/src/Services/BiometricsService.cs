/*
 * Registers a biometric token and uses it through two web calls whose URLs come from configuration
 * by key. SetUserToken posts the model and records the outcome as booleans in device settings: one
 * global flag and one flag keyed by the customer ID. It returns null on every path.
 * GetSessionToken posts the customer ID, with the device ID as the token, and maps the reply to
 * BiometricsResponse. It returns null when the URL is unset, when no reply arrives, or when any
 * call throws.
 */
using System;
using System.Threading.Tasks;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using SyteTra.Core.Models;
using SyteTra.Core.Utilities;
using SyteTra.Core.Interfaces;
using Plugin.Settings;
using Newtonsoft.Json.Linq;
using Prism.Events;

namespace SyteTra.Core.Services
{
    public class BiometricsService : IBiometricsService
    {
        IConfigService _configService;
        ILogService _logService;
        /// <summary>
        /// Static, so all instances share it and each construction replaces it with that instance's
        /// logger.
        /// </summary>
        static ILogService _logServiceStatic;
        IEventAggregator _eventAggregator;
        private WebUtilities webUtil;


        public BiometricsService(IConfigService configService, ILogService logService, IEventAggregator eventAggregator)
        {
            _configService = configService;
            _logService = logService;
            _logServiceStatic = logService;
            _eventAggregator = eventAggregator;
            webUtil = new WebUtilities();
        }

        public async Task<BiometricsModel> SetUserToken(BiometricsModel dto)
        {
            var requestData = JsonConvert.SerializeObject(dto, Formatting.Indented);
            _logService.LogDebug("SETUSERTOKEN", "Registering biometric token");

            try
            {
                var responseBody = await webUtil.MakeWebRequest(_configService.Config.GetUrl("SETUSERTOKEN"), requestData, _configService.Config.AuthString);
                // Converts whatever MakeWebRequest returned into a JObject, then into the response
                // model by matching property names.
                var jResult = JObject.FromObject(responseBody);
                var jsonObjectresult = jResult.ToObject<BiometricsResponseModel>();

                // Lowercasing makes "True" and "TRUE" count as success; any other text clears both
                // flags. A null isSuccess throws here and lands in the catch.
                if (jsonObjectresult.isSuccess.ToLower() == "true")
                {
                    CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", true);
                    // The customer ID itself is the settings key, so each customer keeps a
                    // separate flag.
                    CrossSettings.Current.AddOrUpdateValue(dto.CustomerID, true);
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
                    CrossSettings.Current.AddOrUpdateValue(dto.CustomerID, false);
                }
            }
            catch (Exception ex)
            {
                // Only the global flag is cleared here, so the per-customer flag keeps its
                // previous value.
                CrossSettings.Current.AddOrUpdateValue("IsBiometricsEnabled", false);
                _logService.LogHigh("GETLOGINTOKENURL", ex.Message, ex);
            }

            return null;
        }

        public async Task<BiometricsResponse> GetSessionToken(BiometricsModel biometricModel)
        {
            JObject data = new JObject();
            data.Add("CustomerId", biometricModel.CustomerID);
            // The device ID is what is sent as the biometric token.
            data.Add("BiometricToken", biometricModel.DeviceId);

            string stringData;
            string url;

            if (this._configService.Config.GetUrl("UPDATEUSERTOKEN") != null)
            {
                stringData = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
                url = this._configService.Config.GetUrl("UPDATEUSERTOKEN");
            }
            else
            {
                // With no configured URL, no request is made.
                return null;
            }

            try
            {
                if (url != null)
                {
                    var response = await webUtil.MakeWebRequest(url, stringData, this._configService.Config.AuthString);

                    if (response != null)
                    {
                        var cid = this._configService.Config.GuestCid;

                        var tokenData = JObject.FromObject(response);

                        var jsonObjectresult = tokenData.ToObject<BiometricsResponse>();
                        return jsonObjectresult;
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.LogHigh("GetSessionToken", ex.Message, ex);
            }


            // Reached when the reply was null or an exception was logged.
            return null;
        }
    }
}
