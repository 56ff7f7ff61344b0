/*
 * Builds a two-column, read-only summary of one game check record inside questionGrid, with one
 * caption and value row per populated field. Setting Record triggers OnRecordChanged, which stores
 * the view and record in static properties shared by all instances and then calls LoadItems to
 * rebuild the grid from scratch. LoadItems adds rows in a fixed order (date, species, tag,
 * question answers, species details, location, submission status) through AddRow, which drops any
 * row whose value is blank. For records that carry form answers, GetDisplayDescriptor resolves the
 * description against the app-wide game check configuration.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Core.Models;

namespace SyteTra.Core.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GameCheckHistoryItemView : ContentView
	{
        /// <summary>
        /// InitializeComponent loads the XAML, which supplies the questionGrid that LoadItems
        /// fills.
        /// </summary>
        public GameCheckHistoryItemView()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The game check record shown by this view.
        /// </summary>
        public static readonly BindableProperty RecordProperty =
            BindableProperty.Create("ItemsSource", typeof(GameCheckRecord), typeof(GameCheckHistoryItemView), null, BindingMode.TwoWay, propertyChanged: OnRecordChanged);

        /// <summary>
        /// These are static, so all instances share them; each record change overwrites them with
        /// the most recently changed view and its record.
        /// </summary>
        private static GameCheckHistoryItemView TheStack { get; set; }
        private static GameCheckRecord TheRecord { get; set; }
        private static Config GetConfig { get; set; }
        /// <summary>
        /// Runs on every change of Record, including the first value set by a binding. If the new
        /// value raises collection-change events, a handler is attached that rebuilds the grid on
        /// each event. The grid is then rebuilt at once.
        /// </summary>
        private static void OnRecordChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TheStack = (GameCheckHistoryItemView)bindable;
            TheRecord = TheStack.Record; 
            var list = newValue as INotifyCollectionChanged;
            if (list != null)
            {
                list.CollectionChanged += (a, b) => LoadItems(bindable);
            }
            LoadItems(bindable);
        }

        /// <summary>
        /// An GameCheckRecord that represents the selected item.
        /// </summary>
        public GameCheckRecord Record
        {
            get { return (GameCheckRecord)GetValue(RecordProperty); }

            set
            {
                if (Equals(Record, value))
                {
                    return;
                }

                SetValue(RecordProperty, value);
                OnPropertyChanged(nameof(Record));
            }
        }

        /// <summary>
        /// Clears and rebuilds the grid on every call, so repeated calls never duplicate rows. A
        /// null record returns before anything is cleared, which leaves the previous rows on
        /// screen.
        /// </summary>
        private static void LoadItems(BindableObject bindable)
        {
            var view = (GameCheckHistoryItemView)bindable;

            if (view.Record == null)
                return;
            view.questionGrid.Children.Clear();
            view.questionGrid.ColumnDefinitions.Clear();          
            // Star widths of 1 and 2 give captions one third of the width and values two thirds.
            view.questionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            view.questionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });

            view.questionGrid.RowDefinitions.Clear();
            var date = view.Record.Data.HarvestDate.ToString();
            bool hasTime = false;
            bool locationAdded = false;
            // A harvest at exactly midnight is treated as date-only, with the date part cut at the
            // first space of the culture-formatted text. If a Time string exists, it is appended:
            // date part "3/4/2020" plus Time "07:30" gives "3/4/2020 07:30". Without a Time
            // string, only the date part stays. For any other harvest time, the full date and time
            // are shown, and a non-null Time gets its own row.
            if (view.Record.Data.HarvestDate.Hour == 0 && view.Record.Data.HarvestDate.Minute == 0 && date != null)
            {
                if (view.Record.Data.Time != null)
                {
                    if (date.Split(' ').Length > 1)
                        date = date.Split(' ').First();
                    date = date + " " + view.Record.Data.Time;
                } else
                {
                    date = date.Split(' ').First();
                }
            } else
            {
                if (view.Record.Data.Time != null)
                    hasTime = true;
            }
            AddRow(view.questionGrid, "Date", date);
            if (hasTime)
                AddRow(view.questionGrid, "Time", view.Record.Data.Time);
            AddRow(view.questionGrid, "Species", view.Record.Data.SpeciesName);
            // Zero or negative tag numbers are treated as absent.
            if(view.Record.Data.TagNumber > 0)
                AddRow(view.questionGrid, "Tag/Registration", view.Record.Data.TagNumber.ToString());
            var questionlist = view.Record.Data.Questions;
            for (var i = 0; i < questionlist.Count; i++)
            {
                // An unanswered question passes an empty value, which AddRow discards, so it adds
                // no row.
                if(questionlist[i].Answer != null)
                {
                    // Dropdown and YesNo answers hold an option object, which is converted through
                    // JObject into a DropdownOption so its Text can be shown. Number answers are
                    // shown with ToString, and other question types add no row.
                    switch (questionlist[i].Type)
                    {
                        case QuestionType.Dropdown:
                            DropdownOption dd = JObject.FromObject(questionlist[i].Answer).ToObject<DropdownOption>();                           
                            AddRow(view.questionGrid, questionlist[i].ShortText, dd.Text);
                            break;
                        case QuestionType.Number:
                            AddRow(view.questionGrid, questionlist[i].ShortText, questionlist[i].Answer.ToString());                          
                            break;
                        case QuestionType.YesNo:
                            DropdownOption yn = JObject.FromObject(questionlist[i].Answer).ToObject<DropdownOption>();                          
                            AddRow(view.questionGrid, questionlist[i].ShortText, yn.Text);                          
                            break;
                    }
                } else
                    AddRow(view.questionGrid, questionlist[i].ShortText, "");
            }
            // A record with form answers gets a single Description row looked up from the
            // configuration. Only deer records without form answers get the detailed rows below,
            // each added when present; a Location row there marks the location as already shown.
            if(view.Record.Data.Answers != null)
            {
                string desc = GetDisplayDescriptor(view.Record.Data.SpeciesName.ToLower(), view.Record.Data.Answers);
                AddRow(view.questionGrid, "Description", desc);
            }
            else if(view.Record.Data.SpeciesName.ToLower() == "deer")
            {              
                if(view.Record.Data.AntlerPoints != null) {
                    AddRow(view.questionGrid, "Antler Points", view.Record.Data.AntlerPoints);                }
                if (view.Record.Data.DisplayDescriptor != null) {
                    AddRow(view.questionGrid, "Description", view.Record.Data.DisplayDescriptor);                }
                if (view.Record.LocationName != null) {
                    AddRow(view.questionGrid, "Location", view.Record.LocationName); locationAdded = true;                }
                if (view.Record.Data.LandType != null) {
                    AddRow(view.questionGrid, "Land Type", view.Record.Data.LandType.Type);                }
                if (view.Record.Data.Weapon != null) {
                    AddRow(view.questionGrid, "Weapon", view.Record.Data.Weapon);                }
                if (view.Record.Data.IsDeerProgram != null) {
                    AddRow(view.questionGrid, "Is Deer Program", view.Record.Data.IsDeerProgram);                }
                if (view.Record.Data.DeerProgram != null) {
                    AddRow(view.questionGrid, "Deer Program", view.Record.Data.DeerProgram);                }
                if (view.Record.Data.DeerPermitTag != null) {
                    AddRow(view.questionGrid, "Deer Permit Tag", view.Record.Data.DeerPermitTag);                }
                if (view.Record.Data.DMU != null) {
                    AddRow(view.questionGrid, "DMU", view.Record.Data.DMU.DMUName);                }               
            }
            // Location falls back from a non-empty LocationName to the county name. A missing
            // county yields null, which AddRow skips.
            if (!locationAdded && view.Record.LocationName != null && view.Record.LocationName != "")
            {
                AddRow(view.questionGrid, "Location", view.Record.LocationName);
            } else if (!locationAdded)
                AddRow(view.questionGrid, "Location", view.Record.Data.County?.Name);

            if (view.Record.Sent)
            {
                var dateSubmitted = view.Record.DateSubmitted;
                var pushDate = view.Record.SentDate.ToString();
                if (view.Record.SentDate.Hour == 0 && view.Record.SentDate.Minute == 0)
                {
                    pushDate = pushDate.Split(' ')[0];
                }
                // A non-empty DateSubmitted string is shown as is. Otherwise SentDate is
                // formatted, and its time part is dropped when it is exactly midnight.
                AddRow(view.questionGrid, "Sent Date", (dateSubmitted == "" || dateSubmitted == null? pushDate : dateSubmitted));
                AddRow(view.questionGrid, "Conf Number", view.Record.ConfirmationNumber);
            }
            else
            {
                AddRow(view.questionGrid, "Sent Date", "** NOT SENT **");
            }
        }

        /// <summary>
        /// Maps the lowercased species to the alias of its description answer; any other species
        /// returns "". The method then finds responses with that alias and matches the response
        /// value against option Ids across every question of the same-named configured species,
        /// returning the first matching option's Text. For example, a turkey response "2" under
        /// TurkeyBeardCategoryID returns the text of the first turkey option whose Id is "2". If
        /// nothing matches, the result is "".
        /// </summary>
        private static string GetDisplayDescriptor(string species, Answers answers)
        {
            GameCheckConfig config = CoreApp.Config.GameCheckData;
            string descId = "";
            string desc = species.ToLower();
            switch (desc)
            {
                case "deer":
                    descId = "DeerDescID";
                    break;
                case "turkey":
                    descId = "TurkeyBeardCategoryID";
                    break;
                case "bobcat":
                    descId = "BobcatDescID";
                    break;
                case "elk":
                    descId = "ElkDescID";
                    break;
                case "bear":
                    descId = "BearDescID";
                    break;
                default:
                    return "";
            }
            FormQuestionsAndResponse[] response = answers.FormQuestionsAndResponses.ToArray();
            foreach (FormQuestionsAndResponse r in response)
            {
                if (r.Alias == descId)
                {
                    string val = r.Response;
                    foreach (Species s in config.Species)
                    {
                        // Configured names are lowercased before the comparison, and the species
                        // argument already arrives lowercase from LoadItems.
                        if (s.Name.ToLower() == species)
                        {
                            foreach (Question q in s.Questions)
                            {
                                if (q.Options != null)
                                {
                                    foreach (DropdownOption opt in q.Options)
                                    {
                                        if (opt.Id == val)
                                        {
                                            desc = opt.Text;
                                            return desc;
                                           
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
       
        /// <summary>
        /// Null, empty or whitespace-only values add nothing. Otherwise a row is appended, and its
        /// index is the new row count minus one, so rows appear in call order. The bold caption
        /// goes in column 0 and the value in column 1.
        /// </summary>
        private static void AddRow(Grid grid, string desc, string data)
        {           
            if (!string.IsNullOrWhiteSpace(data))
            {
                grid.RowDefinitions.Add(new RowDefinition());
                var rowNumber = grid.RowDefinitions.Count - 1;
                /* ADD HEADER LABEL TO GRID */
                grid.Children.Add(new Label { Text = desc, TextColor = Color.Black, FontSize = 14, FontAttributes = FontAttributes.Bold }, 0, rowNumber);
                /* ADD VALUE LABEL TO GRID */
                grid.Children.Add(new Label { Text = data, TextColor = Color.Black, FontSize = 14 }, 1, rowNumber);
            }
        }
    }
}
