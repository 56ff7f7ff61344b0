/*
 * Keeps a shared, observable list of game-check records, saved as JSON in "gamecheck.json" through
 * the platform file service, and posts single records to a harvest-data endpoint. LoadRecords
 * fills Records, and AddOrUpdate and Save read it directly, so they throw while it is still null.
 * AddOrUpdate merges a record by Id and then rewrites the whole file through Save. Send flattens a
 * record's data and answers into one JSON object and posts it. It returns the parsed result only
 * when its ErrorCode is zero, and null otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Utilities;
using SyteTra.Logging.Interfaces;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SyteTra.Core.Services
{
    public static class BackgroundGameCheckService
    {
        const string LOG_SOURCE = "GAMECHECKSVC";

        /// <summary>
        /// Shared across the app; null until LoadRecords or a caller assigns it.
        /// </summary>
        public static ObservableCollection<GameCheckRecord> Records { get; set; }

        public static void LoadRecords()
        {
            try
            {
                var fileSvc = DependencyService.Get<IFileService>();
                var recordString = fileSvc.LoadFile("gamecheck.json");

                // A missing, empty or whitespace-only file gives an empty collection rather than
                // null.
                if (string.IsNullOrWhiteSpace(recordString))
                {
                    Records = new ObservableCollection<GameCheckRecord>();
                    return;
                }

                var records = JsonConvert.DeserializeObject<System.Collections.Generic.List<GameCheckRecord>>(recordString);
                // A null or empty deserialized list leaves Records as it was.
                if (records != null && records.Count > 0)
                {
                    Records = new ObservableCollection<GameCheckRecord>(records);
                }
            }
            catch (Exception)
            {
                // On any load error an existing collection is kept; a fresh empty one is created
                // only when none exists yet.
                if (Records == null)
                    Records = new ObservableCollection<GameCheckRecord>();
            }

        }

        public static void ProcessOfflineGameChecks()
        {
        }

        public static async Task AddOrUpdate(GameCheckRecord record)
        {
            try
            {
                if (record != null)
                {
                    // The first record with the same Id is changed in place, so anything holding
                    // or observing that instance sees the new values; its Id itself is never
                    // replaced.
                    var existing = Records.FirstOrDefault(x => x.Id == record.Id);

                    if (existing != null)
                    {
                        existing.Data = record.Data;
                        existing.Sent = record.Sent;
                        existing.SentDate = record.SentDate;
                        existing.ConfirmationNumber = record.ConfirmationNumber;
                    }
                    else
                    {
                        Records.Add(record);
                    }

                    // Every add or update rewrites the whole file; a null record skips both the
                    // merge and the save.
                    await Save();
                }
            }
            catch
            {
                throw;
            }
        }

        public static async Task<GameCheckResult> Send(GameCheckRecord record)
        {
            IConfigService configSvc = CoreApp.Container.Resolve<IConfigService>();
            ILogService logger = CoreApp.Container.Resolve<ILogService>();

            // This runs before the try block, so a null record throws to the caller instead of
            // producing a null result.
            logger.LogDebug("GameCheckService.Send", $"Sending Record {record.Id}");

            try
            {
                var payload = new JObject();
                payload.Add("FormName", "GameCheck"); 
                payload.Add("CustomerID", record.Data.CustomerId);
                payload.Add("HarvestDate", record.Data.HarvestDate);

                // A missing county, land type or WMA is sent as 0.
                payload.Add("CountyID", record.Data.County?.Id ?? 0);
                payload.Add("LandTypeID", record.Data.LandType?.Id ?? 0);
                payload.Add("WMAID", record.Data.WMA?.WMAID ?? 0);
                payload.Add("SpeciesID", record.Data.SpeciesId);

                foreach (var question in record.Data.Questions)
                {
                    switch (question.Type)
                    {
                        case QuestionType.Dropdown:
                            // Any exception in this loop, including one from JObject.Add when two
                            // questions share a DtoName, aborts the whole send; it is caught below
                            // and yields null.
                            var ddAnswer = JObject.FromObject(question.Answer).ToObject<DropdownOption>();

                            int ddOption;
                            if (ddAnswer != null && Int32.TryParse(ddAnswer.Id, out ddOption))
                            {
                                // For boolean questions only option Id 1 means true, so "1" gives
                                // true and "2" gives false; a non-numeric Id leaves the key out.
                                if (question.IsBoolean)
                                {
                                    payload.Add(question.DtoName, ddOption == 1);
                                }
                                else
                                {
                                    payload.Add(question.DtoName, ddOption);
                                }
                            }

                            break;

                        case QuestionType.Number:
                            var numAnswer = question.Answer?.ToString();
                            int numOption;
                            // Only whole numbers are sent: "3" becomes 3, while "3.5" or "abc"
                            // leaves the key out.
                            if (numAnswer != null && Int32.TryParse(numAnswer, out numOption))
                                payload.Add(question.DtoName, numOption);

                            break;

                        case QuestionType.Text:
                            var textAnswer = question.Answer?.ToString();
                            if (textAnswer != null)
                                payload.Add(question.DtoName, textAnswer);
                            break;

                        case QuestionType.YesNo:
                            var yesNoAnswer = JObject.FromObject(question.Answer).ToObject<DropdownOption>();
                            int yesNoOption;
                            if (yesNoAnswer != null && Int32.TryParse(yesNoAnswer.Id, out yesNoOption))
                                payload.Add(question.DtoName, yesNoOption == 1);
                            break;

                        case QuestionType.GPSCoordinates:
                            // Expects "latitude,longitude" parsed with the invariant culture, so
                            // "33.75,-84.39" adds Latitude 33.75 and Longitude -84.39 under fixed
                            // keys rather than DtoName. Each coordinate is added on its own, and
                            // parts after the second are ignored.
                            if (question.Answer != null && question.Answer.ToString().Contains(","))
                            {
                                var coords = question.Answer?.ToString().Split(',');
                                if (coords?.Count() > 1)
                                {
                                    double latitude;
                                    double longitude;

                                    if (Double.TryParse(coords[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude))
                                        payload.Add("Latitude", latitude);

                                    if (Double.TryParse(coords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
                                        payload.Add("Longitude", longitude);
                                }
                            }
                            break;

                        case QuestionType.Photo:
                            if (question.Answer != null)
                            {
                                // The photo answer is sent as its string form.
                                payload.Add(question.DtoName, question.Answer.ToString());
                            }
                            break;

                        // These question types, and any type not listed, add nothing to the
                        // payload.
                        case QuestionType.Checkbox:
                            break;
                        case QuestionType.InfoOnly:
                            break;
                        case QuestionType.SingleImage:
                            break;
                    }
                }

                // The same indented JSON text is written to the debug log and sent as the request
                // body.
                var test = JsonConvert.SerializeObject(payload, Formatting.Indented);
                logger.LogDebug("SAVEGAMECHECK", test);

                WebUtilities util = new WebUtilities();
                // The endpoint URL is looked up by key in the loaded config, and the config's auth
                // string goes with the request.
                var result = await util.MakeWebRequest(configSvc.Config.GetUrl("SAVEHARVESTDATAURL"), test, configSvc.Config.AuthString);

                if (result != null)
                {
                    var completed = JObject.FromObject(result).ToObject<GameCheckResult>();
                    // A result counts as success only when ErrorCode is zero; a nonzero code or a
                    // null response falls through to the null return.
                    if (completed?.ErrorCode == 0)
                    {
                        return completed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at high level and not rethrown, so callers see only a null
                // result.
                logger.LogHigh("SAVEGAMECHECK", ex.Message, ex);
            }

            // Every path that does not succeed ends here with null.
            return await Task.Run<GameCheckResult>(() => { return (GameCheckResult)null; });
        }

        public static async Task Save()
        {
            try
            {
                // An empty collection is never written, so the file keeps its previous contents. A
                // null Records throws, and the exception is passed on to the caller.
                if (Records.Count > 0)
                {
                    DependencyService.Get<IFileService>().SaveFile("gamecheck.json", JsonConvert.SerializeObject(Records));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
