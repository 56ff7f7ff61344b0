/*
 * Shows one stored form record as a two-column grid of labels: each answered question's short text
 * beside a readable answer, then rows for sending, completion and confirmation. Setting Record
 * runs OnRecordChanged, which rebuilds the grid through LoadItems. If the new value also raises
 * collection-change events, the grid is rebuilt again on each change. LoadItems looks up the form
 * definition by the record's form name to get its history labels and to decide whether to show the
 * complete button. Tapping the button runs Command.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Input;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Forms;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
	public partial class FormHistoryItemView : ContentView
	{
		/// <summary>
		/// The property is registered under the name ItemsSource. OnRecordChanged runs after each
		/// change of value.
		/// </summary>
		public static readonly BindableProperty RecordProperty =
			BindableProperty.Create ("ItemsSource", typeof(FormsRecord), typeof(FormHistoryItemView), null,
				BindingMode.OneWay, null, OnRecordChanged);

		public static readonly BindableProperty CommandProperty = BindableProperty.Create ("Command", typeof(ICommand),
			                                                          typeof(FormHistoryItemView));

		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create ("CommandParameter",
			                                                                   typeof(object), typeof(FormHistoryItemView));

		/// <summary>
		/// These are static, so one value is shared by all instances and holds the view and record
		/// from the most recent Record change.
		/// </summary>
		private static FormHistoryItemView TheStack { get; set; }
		private static FormsRecord TheRecord { get; set; }

		public FormHistoryItemView ()
		{
			InitializeComponent ();
		}

		private static void OnRecordChanged (BindableObject bindable, object oldValue, object newValue)
		{
			TheStack = (FormHistoryItemView)bindable;

			TheRecord = TheStack.Record;

			var newObservableCollection = newValue as INotifyCollectionChanged;

			if (newObservableCollection != null) {
				// The lambda captures bindable, so each collection change rebuilds this same view.
				newObservableCollection.CollectionChanged += (a, b) => LoadItems (bindable);
			}

			LoadItems (bindable);
		}

		public FormsRecord Record
		{
			get => (FormsRecord)GetValue (RecordProperty);
			set
			{
				// The static object.Equals counts two nulls as equal, so setting null over null
				// returns early.
				if (Equals (Record, value)) {
					return;
				}

				SetValue (RecordProperty, value);
				OnPropertyChanged ();
			}
		}

		public ICommand Command
		{
			get => (ICommand)GetValue (CommandProperty);
			set
			{
				if (Equals (Command, value)) {
					return;
				}

				SetValue (CommandProperty, value);
				OnPropertyChanged ();
			}
		}

		public object CommandParameter
		{
			get => GetValue (CommandParameterProperty);
			set
			{
				if (Equals (CommandParameter, value)) {
					return;
				}

				SetValue (CommandParameterProperty, value);
				OnPropertyChanged ();
			}
		}

		private void Handle_Clicked (object sender, EventArgs e)
		{
			// The view's BindingContext is passed to the command as its argument.
			Command.Execute (BindingContext);
		}

		private static void LoadItems (BindableObject bindable)
		{
			var stack = (FormHistoryItemView)bindable;

			// A null record leaves the grid as it was and only writes a debug line.
			if (stack.Record == null) {
				System.Diagnostics.Debug.WriteLine ("***** NULL RECORD");
				return;
			}

			// The form definition found by the record's form name supplies the labels and
			// completion settings used below.
			var theForm = CoreApp.Config.FormsData.FormsList [stack.Record.FormName];

			// Clearing children, columns and rows first makes every call a full rebuild rather
			// than an append. The columns are re-added at a 1:2 star ratio, so 300 units of width
			// give 100 to the label column and 200 to the answer column.
			stack.questionGrid.Children.Clear ();
			stack.questionGrid.ColumnDefinitions.Clear ();
			stack.questionGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
			stack.questionGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) });
			stack.questionGrid.RowDefinitions.Clear ();

			//
			// First Layout the QUESTIONS, if any
			//
			var questionnaire = stack.Record.Data;

			for (var i = 0; i < questionnaire.Questions.Count; i++) {
				// Each case turns the stored answer into display text. Object answers are
				// converted to a JObject and read back as the typed model, and one field of that
				// model is shown. A question type not listed here adds no row.
				switch (questionnaire.Questions [i].Type) {
				case QuestionType.Dropdown:
					var dd = JObject.FromObject (questionnaire.Questions [i].Answer!)
						.ToObject<DropdownOption> ();
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText, dd.Text);
					break;
				case QuestionType.Number:
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText,
						questionnaire.Questions [i].Answer!.ToString ());
					break;
				case QuestionType.Text:
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText,
						questionnaire.Questions [i].Answer?.ToString ());
					break;
				case QuestionType.YesNo:
					var b = JObject.FromObject (questionnaire.Questions [i].Answer!)
						.ToObject<DropdownOption> ();
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText, b.Text);
					break;
				case QuestionType.Date:
					// A null date gives an empty string, which AddRow treats as no data, so only
					// the label appears.
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText,
						questionnaire.Questions [i].Answer != null
							? Convert.ToDateTime (questionnaire.Questions [i].Answer).ToString ()
							: "");
					break;
				case QuestionType.License:
					var sl = JObject.FromObject (questionnaire.Questions [i].Answer!)
						.ToObject<StoredLicense> ();
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText, sl.customerId);
					break;
				case QuestionType.County:
					var county = JObject.FromObject (questionnaire.Questions [i].Answer!)
						.ToObject<County> ();
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText, county.Name);
					break;
				case QuestionType.State:
					var state = JObject.FromObject (questionnaire.Questions [i].Answer!)
						.ToObject<State> ();
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText, state.StateName);
					break;
				case QuestionType.LandType:
					var landType = JObject.FromObject (questionnaire.Questions [i].Answer!)
						.ToObject<LandType> ();
					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText, landType.Type);
					break;
				case QuestionType.Address:
					// A null address skips the question entirely through continue. Otherwise Addr1
					// gets the labelled row, followed by unlabelled rows for Addr2 (only if it is
					// not blank), the city, and the zip joined to Plus4 with a space.
					var address = questionnaire.Questions [i].Answer == null ? null : JObject.FromObject (questionnaire.Questions [i].Answer!)
						.ToObject<FormsAddress> ();
					if (address == null) {
						continue;
					}

					AddRow (stack.questionGrid, questionnaire.Questions [i].ShortText, address.Addr1);
					if (!string.IsNullOrWhiteSpace (address.Addr2)) {
						AddRow (stack.questionGrid, "", address.Addr2);
					}

					AddRow (stack.questionGrid, "", address.City);
					AddRow (stack.questionGrid, "", address.Zip + " " + address.Plus4);
					break;
				}
			}

			if (stack.Record.Sent) {
				AddRow (stack.questionGrid, "Sent Date", stack.Record.SentDate.ToString ());

				// The button is shown only for a sent record whose form requires completion and
				// which is not yet completed. This method only ever sets IsVisible to true. When
				// the form gives no button text, the text falls back to Complete.
				if (theForm.RequireCompletion && !stack.Record.Completed) {
					stack.completeButton.Text = theForm.CompleteButtonText ?? "Complete";
					stack.completeButton.IsVisible = true;
				}
			} else {
				AddRow (stack.questionGrid, "Sent Date", "** NOT SENT **");
			}


			if (stack.Record.Completed) {
				AddRow (stack.questionGrid, theForm.CompletedHistoryLabel, stack.Record.CompleteDate.ToString ());

				// DateTime.MinValue stands for a completion that has not been sent.
				if (stack.Record.CompleteSentDate == DateTime.MinValue) {
					AddRow (stack.questionGrid, theForm.CompleteSentHistoryLabel, "** NOT SENT **");
				} else {
					AddRow (stack.questionGrid, theForm.CompleteSentHistoryLabel,
						stack.Record.CompleteSentDate.ToString ());
				}
			}

			if (stack.Record.Sent) {
				AddRow (stack.questionGrid, theForm.ConfirmationNumberHistoryLabel, stack.Record.ConfirmationNumber);
			}
		}

		/// <summary>
		/// Appends one row and returns nothing. The new row's index is the row count minus one, so
		/// with three existing rows the labels go into row 3.
		/// </summary>
		private static void AddRow (Grid grid, string desc, string data)
		{
			grid.RowDefinitions.Add (new RowDefinition ());
			var lastRow = grid.RowDefinitions.Count - 1;

			grid.Children.Add (new Label
			{
				Text = desc,
				TextColor = Color.Black,
				FontSize = 14,
				FontAttributes = FontAttributes.Bold

			}, 0, lastRow);

			// Blank or null data leaves column 1 empty, and the row shows only its bold label.
			if (!string.IsNullOrWhiteSpace (data)) {
				grid.Children.Add (new Label
				{
					Text = data,
					TextColor = Color.Black,
					FontSize = 14

				}, 1, lastRow);
			}
		}
	}
}
