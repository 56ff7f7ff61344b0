/*
 * Keeps a list of form records in memory, saves it to a local JSON file, and uploads records that
 * have not been sent to their server endpoints. The constructor loads the file before the service
 * is used. AddOrUpdate merges one record into the list, saves the list and reloads it.
 * ProcessOfflineForms picks records still pending. It posts each one's answers through Send, whose
 * payload is built by CreateFormJson from the configured form definition. It then posts completion
 * data through SendComplete and stores each outcome back through AddOrUpdate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Forms;
using SyteTra.Core.Utilities;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Prism.Services;
using Xamarin.Forms;

namespace SyteTra.Core.Services
{
	public class FormsService : IFormsService, INotifyPropertyChanged
	{
		private const string LOG_SOURCE = "FORMSSVC";
		/// <summary>
		/// Load and Save both read and write this one file.
		/// </summary>
		private const string FORMS_FILE = "forms.json";

		private ObservableCollection<FormsRecord> _records;
		private bool _isBusy;
		private IConfigService _configService;
		private ILogService _logService;
		private IPageDialogService _pageDialogService;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first ProcessOfflineForms call always passes the
		/// 30-second check.
		/// </summary>
		private DateTime _lastFormsProcessTime;

		/// <summary>
		/// Load replaces the whole collection, so bindings are notified through this setter rather
		/// than through collection-change events.
		/// </summary>
		public ObservableCollection<FormsRecord> Records
		{
			get { return _records; }
			set
			{
				if (Equals(_records, value)) return;
				_records = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Records)));
			}
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			private set
			{
				if (_isBusy == value) return;
				_isBusy = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsBusy)));
			}
		}

		public FormsService(IConfigService configService, ILogService logService, IPageDialogService pageDialogService)
		{
			_configService = configService;
			_logService = logService;
			_pageDialogService = pageDialogService;
			Records = new ObservableCollection<FormsRecord>();
			// Blocks until the file is read; if the file is missing, blank or unreadable, Records
			// stays the empty collection set above.
			Load().Wait();
		}

		public async Task Load()
		{
			try
			{
				// A blank file, or one that holds an empty list, leaves the current Records
				// untouched; any exception is swallowed.
				var fileText = DependencyService.Get<IFileService>().LoadFile(FORMS_FILE);
				if (!string.IsNullOrWhiteSpace(fileText))
				{
					var recordsFromFile = JsonConvert.DeserializeObject<List<FormsRecord>>(fileText);
					if (recordsFromFile != null && recordsFromFile.Count > 0)
					{
						Records = new ObservableCollection<FormsRecord>(recordsFromFile);
					}
				}

			}
			catch (Exception)
			{
				// ignore
			}
		}

		public async Task Save()
		{
			try
			{
				// With zero records nothing is written, so the file keeps whatever it held before.
				if (Records.Count > 0)
				{
					DependencyService.Get<IFileService>().SaveFile(FORMS_FILE, JsonConvert.SerializeObject(Records));
				}

			}
			catch (Exception)
			{
				// ignore
			}
		}

		public async Task AddOrUpdate(FormsRecord record)
		{
			try
			{
				if (record != null)
				{
					// Records are matched by Id. A match is updated in place with only the fields
					// below, so its other fields keep their stored values; a record with no match
					// is appended.
					var rec = Records.FirstOrDefault(x => x.Id == record.Id);
					if (rec != null)
					{
						rec.Data = record.Data;
						rec.Sent = record.Sent;
						rec.SentDate = record.SentDate;
						rec.ConfirmationNumber = record.ConfirmationNumber;
						rec.RequireCompletion = record.RequireCompletion;
						rec.Completed = record.Completed;
						rec.CompleteDate = record.CompleteDate;
						rec.CompleteSentDate = record.CompleteSentDate;
						rec.CompleteLatitude = record.CompleteLatitude;
						rec.CompleteLongitude = record.CompleteLongitude;
						rec.CompleteUrl = record.CompleteUrl;
					}
					else
					{
						Records.Add(record);
					}

					await Save();
					// Reloading replaces Records with new deserialized instances, so objects
					// callers still hold are no longer the ones in the collection.
					await Load();
				}
			}
			catch (Exception)
			{
				// ignore
			}
		}

		public void ProcessOfflineForms()
		{
			if (IsBusy)
			{
				_logService.LogDebug(LOG_SOURCE, "ProcessOfflineForms->Busy...Returning", null);
				return;
			}

			IsBusy = true;

			try
			{
				if (CrossConnectivity.Current.IsConnected)
				{
					// Picks unsent records, plus completed ones whose CompleteSentDate is still
					// MinValue, meaning the completion was never sent.
					var records = Records.Where(x => x.Sent == false || (x.Completed && x.CompleteSentDate == System.DateTime.MinValue)).ToList();
					if (records.Count > 0)
					{
						// Throttle: if the last dispatch was at 10:00:00, a call at 10:00:20 only
						// logs, while a call at 10:00:31 proceeds.
						if (_lastFormsProcessTime < System.DateTime.Now.AddSeconds(-30))
						{
							// The loop is queued on the UI thread, so this method returns and
							// records the dispatch time before any record is sent.
							Device.BeginInvokeOnMainThread(async () =>
							{
								UserDialogs.Instance.ShowLoading("Processing Forms");

								foreach (var record in records)
								{
									if (!record.Sent)
									{
										var result = await Send(record);
										// Success means any non-null reply without the text
										// "errorCode"; its ConfirmationNumber is stored for
										// SendComplete to use later.
										if (result != null && !result.Contains("errorCode"))
										{
											var confObj = JObject.Parse(result);
											record.Sent = true;
											record.SentDate = DateTime.Now;
											record.ConfirmationNumber = (string)confObj["ConfirmationNumber"];
											await AddOrUpdate(record);
										}
										else
										{
											UserDialogs.Instance.HideLoading();
											await _pageDialogService.DisplayAlertAsync("Form Data Send Failed", $"We were unable to send your offline form(s) at this time. We will try again later.\n\n{result}", "OK");
											// The first failure ends the whole pass; the remaining
											// records wait for a later call.
											break;
										}
									}

									// A record that was only pending completion already has Sent
									// set, so it skips the block above and comes straight here.
									if (record.Completed)
									{
										dynamic completeResult = await SendComplete(record);
										// SendComplete returns a JObject on success, a FormsResult
										// with -999 when offline, or null, so dynamic is used to
										// read ErrorCode.
										if (completeResult != null && completeResult.ErrorCode == 0)
										{
											record.CompleteSentDate = DateTime.Now;
											await AddOrUpdate(record);
										}
										else
										{
											UserDialogs.Instance.HideLoading();
											await _pageDialogService.DisplayAlertAsync("Form Data Send Failed", $"We were unable to send your offline form(s) at this time. We will try again later.", "OK");
											break;
										}
									}
								}

								UserDialogs.Instance.HideLoading();
							});
							_lastFormsProcessTime = DateTime.Now;
						}
						else
						{
							_logService.LogDebug(LOG_SOURCE, "Too soon to process forms again!", null);
						}
					}

				}
			}
			catch (Exception)
			{
				// ignore
			}

			IsBusy = false;
		}

		/// <summary>
		/// Returns null if the user cancels the debug preview or no response arrives; otherwise it
		/// returns the response serialized back to JSON text.
		/// </summary>
		public async Task<string> Send(FormsRecord record)
		{
			_logService.LogDebug($"{nameof(FormsService)}.{nameof(Send)}", $"Sending Record {record.Id}");

			var form = CreateFormJson(record);
			
			if (record.DebugMode)
			{
				var test = await _pageDialogService.DisplayAlertAsync("JSON to Send", form, "Send", "Cancel");
				if (!test)
					return null;
			}

			_logService.LogDebug("SENDFORM", form);
			var webUtility = new WebUtilities();
			var response = await webUtility.MakeWebRequest(record.SendUrl, form, _configService.Config.AuthString);

			if (response == null)
				return null;

			return JsonConvert.SerializeObject(response);
		}

		/// <summary>
		/// Posts the confirmation number and the completion coordinates, under the field names
		/// configured for the form, to CompleteUrl.
		/// </summary>
		public async Task<object> SendComplete(FormsRecord record)
		{
			_logService.LogDebug($"{nameof(FormsService)}.Complete", $"Completing Record {record.Id}");

			if (CrossConnectivity.Current.IsConnected)
			{
				try
				{
					var form = _configService.Config.FormsData.FormsList[record.FormName];

					JObject completeObj = new JObject();
					completeObj.Add("ConfirmationNumber", record.ConfirmationNumber);
					completeObj.Add(form.CompleteLatitudeDtoName, record.CompleteLatitude);
					completeObj.Add(form.CompleteLongitudeDtoName, record.CompleteLongitude);

					var completeJson = JsonConvert.SerializeObject(completeObj, Formatting.Indented);
					_logService.LogDebug("COMPLETEFORM", completeJson);

					var webUtility = new WebUtilities();
					var response = await webUtility.MakeWebRequest(record.CompleteUrl, completeJson, _configService.Config.AuthString);
					if (response != null)
					{
						dynamic json = JObject.Parse(JsonConvert.SerializeObject(response));
						// Only ErrorCode 0 counts as success; a non-zero code, a null response or
						// an exception all fall through to the null result below.
						if (json?.ErrorCode == 0)
						{
							record.CompleteSentDate = DateTime.Now;
							return json;
						}
					}
				}
				catch (Exception ex)
				{
					_logService.LogHigh("COMPLETEFORM", ex.Message, ex);
				}

				// Produces the null result that every failure path taken while connected returns.
				var result = await Task.Run(() =>
				{
					return (FormsResult)null;
				});

				return result;
			}
			return new FormsResult
			{
				ConfirmationNumber = record.ConfirmationNumber,
				ErrorCode = -999,
				ErrorMessage = "No Connectivity"
			};
		}

		/// <summary>
		/// Builds one flat JSON object from the record and its form definition, which is looked up
		/// by FormName; any exception is logged and null is returned.
		/// </summary>
		private string CreateFormJson(FormsRecord record)
		{
			try
			{
				var form = _configService.Config.FormsData.FormsList[record.FormName];

				JObject json = new JObject();

				json.Add("FormName", record.FormName);

				if (form.CaptureCurrentDate)
				{
					json.Add("HarvestDate", record.CreateDate);
				}

				// Only questions flagged DtoSend are written, each under its DtoName; an answer
				// that fails to parse is left out rather than sent empty.
				foreach (var question in record.Data.Questions.Where(x => x.DtoSend))
				{
					switch (question.Type)
					{
						case QuestionType.Dropdown:

							// Round-tripping through JObject turns the stored answer into a typed
							// DropdownOption.
							var dd = JObject.FromObject(question.Answer).ToObject<DropdownOption>();

							if (dd != null)
							{
								// Example: Id "1" with IsBoolean gives true; Id "7" with IsInteger
								// gives 7; Id "abc" with either flag is left out; without either
								// flag, the Id is sent as text.
								if (question.IsBoolean || question.IsInteger)
								{
									if (int.TryParse(dd.Id, out int value))
									{
										if (question.IsBoolean)
										{
											json.Add(question.DtoName, value == 1);
										}
										else
										{
											json.Add(question.DtoName, value);
										}
									}
								}
								else
								{
									json.Add(question.DtoName, dd.Id.ToString());
								}
							}
							break;

						case QuestionType.Number:

							var num = question.Answer?.ToString();
							if (num != null && int.TryParse(num, out int i))
							{
								json.Add(question.DtoName, i);
							}
							break;

						case QuestionType.Text:
							var text = question.Answer?.ToString();
							if (text != null)
							{
								json.Add(question.DtoName, text);
							}
							break;

						case QuestionType.YesNo:

							var yesNo = JObject.FromObject(question.Answer).ToObject<DropdownOption>();

							// Id "1" becomes true; any other integer becomes false; a non-numeric
							// Id is left out.
							if (yesNo != null && int.TryParse(yesNo.Id, out int j))
							{
								json.Add(question.DtoName, j == 1);
							}
							break;

						case QuestionType.County:

							var county = JObject.FromObject(question.Answer).ToObject<County>();
							if (county != null)
							{
								json.Add(question.DtoName, county.Id);
							}
							break;

						case QuestionType.LandType:

							var landType = JObject.FromObject(question.Answer).ToObject<LandType>();
							if (landType != null)
							{
								json.Add(question.DtoName, landType.Id);
							}
							break;

						case QuestionType.WMA:

							var wma = JObject.FromObject(question.Answer).ToObject<WMA>();
							if (wma != null)
							{
								json.Add(question.DtoName, wma.WMAID);
							}
							break;

						case QuestionType.State:

							var state = JObject.FromObject(question.Answer).ToObject<State>();
							if (state != null)
							{
								json.Add(question.DtoName, state.StateCode);
							}
							break;

						case QuestionType.Address:

							// Writes five separate keys, using the form's configured names or the
							// defaults shown, with empty strings for missing parts; the question's
							// DtoName is not used here.
							var address = JObject.FromObject(question.Answer).ToObject<FormsAddress>();
							if (address != null)
							{
								json.Add(form.Addr1DtoName ?? "Address1", address.Addr1 ?? "");
								json.Add(form.Addr2DtoName ?? "Address2", address.Addr2 ?? "");
								json.Add(form.CityDtoName ?? "City", address.City ?? "");
								json.Add(form.ZipDtoName ?? "Zip", address.Zip ?? "");
								json.Add(form.Plus4DtoName ?? "Plus4", address.Plus4 ?? "");
							}
							break;

						case QuestionType.License:

							var license = JObject.FromObject(question.Answer).ToObject<StoredLicense>();
							if (license != null)
							{
								json.Add(question.DtoName, Convert.ToInt32(license.customerId));
							}
							break;

						case QuestionType.Date:

							var date = question.Answer?.ToString();
							// Parsed with DateTime.TryParse under the current culture; text that
							// does not parse is left out.
							if (date != null && System.DateTime.TryParse(date, out System.DateTime d))
							{
								json.Add(question.DtoName, d);
							}
							break;
					}
				}

				// Creation coordinates are written only when the form definition asks for them.
				if (form.CaptureGPSLocationCreate)
				{
					json.Add(form.CreateLatitudeDtoName, record.CreateLatitude);
					json.Add(form.CreateLongitudeDtoName, record.CreateLongitude);
				}

				if (record.Data.AdditonalData != null)
				{
					foreach (var data in record.Data.AdditonalData)
					{
						// Only long and string values are written; a value of any other type, such
						// as int, is skipped.
						var type = data.Value.GetType(); 

						if (type.Equals(typeof(long)))
						{
							json.Add(data.DtoName, (long)data.Value);
						}
						else if (type.Equals(typeof(string)))
						{
							json.Add(data.DtoName, data.Value.ToString());
						}

					}
				}
			
				return JsonConvert.SerializeObject(json, Formatting.Indented);
			}
			catch (Exception ex)
			{
				_logService.LogHigh("SAVEFORM", ex.Message, ex);
			}

			return null;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
		{
			// Snapshotting the handler through ?. means a call with no subscribers does nothing.
			PropertyChanged?.Invoke(this, eventArgs);
		}
	}
}
