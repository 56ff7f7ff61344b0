/*
 * Renders a list of questions as rows of a one-column grid, picks a view for each question's type,
 * and hides or narrows questions based on the answers to other questions. Setting ItemsSource
 * stores the control and its collection in static fields, subscribes to collection changes and
 * calls LoadItems. LoadItems rebuilds every row, fills default answers and gives each question the
 * shared info and changed commands. RefreshItems runs after each load and whenever a question
 * fires its changed command. It walks the shared Questions collection to recompute each question's
 * IsVisible from its conditions, then applies filters that either swap WMA options for a chosen
 * county or clear the answer. Because this state is static, the control most recently loaded or
 * answered in decides what RefreshItems reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using SyteTra.Core.Converters;
using SyteTra.Core.Controls.Forms;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Forms;
using Prism.Commands;
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class SyteTraQuestionStackView : ContentView
    {
        /// <summary>
        /// These three members are static, so every instance of this control shares them. TheStack
        /// holds the most recently constructed or rebound instance, Questions holds the collection
        /// most recently loaded or answered in, and RefreshItems reads only that Questions.
        /// </summary>
        private static SyteTraQuestionStackView TheStack { get; set; }
        private static ObservableCollection<QuestionHelper> Questions { get; set; }
        /// <summary>
        /// Every question gets this command's instance in LoadItems, so the info buttons open links
        /// through OnInfoButtonCommand of whichever control was constructed last before that load.
        /// </summary>
        private static DelegateCommand<object> InfoButtonCommand { get; set; }

        /// <summary>
        /// Builds the WMA dropdown options for one county. It collects the WMA-county links whose
        /// CountyCode equals filterId, keeps each configured WMA whose WMAID appears among those
        /// links, and sorts the options by name. Each entry in WildlifeManagementAreas yields at
        /// most one option, even if several links name it, and a county with no links gives an
        /// empty list. For example, links (county 7, WMA 2) and (county 7, WMA 9) give options with
        /// Id "2" and "9", ordered by their WMANames.
        /// </summary>
        private static List<DropdownOption> GetWMAsForCounty(int filterId)
        {
            var wc = CoreApp.Config.WMACounties.Where(x => x.CountyCode == filterId).ToList();
            var output = new List<DropdownOption>();
            foreach (var wma in CoreApp.Config.WildlifeManagementAreas.Where(x => wc.Any(y => y.WMAID == x.WMAID)).ToList())
            {
                output.Add(new DropdownOption { Id = wma.WMAID.ToString(), Text = wma.WMAName });
            }
            return output.OrderBy(x => x.Text).ToList();
        }

        public SyteTraQuestionStackView()
        {
            InitializeComponent();

            // Each construction replaces the shared info command. Questions loaded afterwards receive
            // the newest info command.
            InfoButtonCommand = new DelegateCommand<object>(OnInfoButtonCommand);

            // Address and License rows built later take their ParentContext from this instance's
            // BindingContext until another control is constructed or rebound.
            TheStack = this;
        }

        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(
            "ParentContext", typeof(object), typeof(SyteTraQuestionStackView), null,
            BindingMode.OneWay, null, OnParentContextPropertyChanged);

        public object ParentContext
        {
            get { return GetValue(ParentContextProperty); }
            set
            {
                // Returning early on an equal value avoids a redundant SetValue and a second
                // PropertyChanged notification.
                if (Equals(ParentContext, value)) return;
                SetValue(ParentContextProperty, value);
                OnPropertyChanged();
            }
        }

        static void OnParentContextPropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            // Null values and unchanged values are ignored by the change callback.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as SyteTraQuestionStackView).ParentContext = newValue;
            }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource", typeof(ObservableCollection<QuestionHelper>), typeof(SyteTraQuestionStackView), null,
            BindingMode.OneWay, null, OnItemsSourceChanged);

        private static void OnItemsSourceChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            var stackView = (SyteTraQuestionStackView)bindable;
            // Both static fields are repointed on every rebind, so RefreshItems and new Address or
            // License rows follow this control from now on.
            TheStack = stackView;
            Questions = stackView.ItemsSource;

            if (newValue is INotifyCollectionChanged notifyCollection)
            {
                // Any add, remove, replace or reset on the new collection rebuilds the whole grid
                // from scratch rather than patching single rows.
                notifyCollection.CollectionChanged += (a, b) => { LoadItems(bindable); };
            }
            else
            {
                // Reached when the new value is null, because an ObservableCollection always
                // raises collection changes. The grid is emptied here because LoadItems returns
                // early on a null source and would leave the old rows in place.
                TheStack.questionGrid.Children.Clear();
                TheStack.questionGrid.RowDefinitions.Clear();
            }

            LoadItems(bindable);
        }

        public ObservableCollection<QuestionHelper> ItemsSource
        {
            get => (ObservableCollection<QuestionHelper>)GetValue(ItemsSourceProperty);
            set
            {
                if (Equals(ItemsSource, value)) return;
                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Opens the link of the question passed as the command parameter. Any other parameter,
        /// including null, is ignored. The Uri constructor throws if ButtonLink is null or is not a
        /// valid absolute URI.
        /// </summary>
        void OnInfoButtonCommand(object obj)
        {
            var theQuestion = obj as QuestionHelper;

            if (theQuestion != null)
                Device.OpenUri(new Uri(theQuestion.Question.ButtonLink));
        }

        /// <summary>
        /// Rebuilds the grid for one control, with one row per question in collection order and
        /// that question's view in column 0 of row i.
        /// </summary>
        static void LoadItems(BindableObject bindable)
        {
            var view = (SyteTraQuestionStackView)bindable;

            if (view.ItemsSource == null)
                return;

            // Rows and children are cleared together so that row indices stay aligned with
            // question indices during the rebuild.
            view.questionGrid.Children.Clear();
            view.questionGrid.RowDefinitions.Clear();

            var items = view.ItemsSource;
            // One changed command is shared by every row of this load. It captures this load's
            // collection, so a change in any row points the shared Questions back at it before
            // refreshing, even after another control has taken the static field.
            var changedCommand = new DelegateCommand(() => { Questions = items; RefreshItems(); });

            for (int i = 0; i < view.ItemsSource.Count; i++)
            {
                var rowDef = new RowDefinition();

                // set bindingContext so I can retrieve it in the converter below
                rowDef.BindingContext = view.ItemsSource[i];
                // The converter turns the question's IsVisible into a row height, so a question
                // that RefreshItems hides collapses its row instead of leaving a gap.
                rowDef.SetBinding(RowDefinition.HeightProperty,
                    new Binding("IsVisible", converter: new VisibilityToGridLengthConverter()));

                view.questionGrid.RowDefinitions.Add(rowDef);

                view.ItemsSource[i].InfoCommand = InfoButtonCommand;

                // Question types without a case here still get a row sized by IsVisible, but no
                // view is placed in it.
                switch (view.ItemsSource[i].Question.Type)
                {
                    case QuestionType.Dropdown:
                    case QuestionType.YesNo:
                        {
                            // A default is applied only when no answer exists, so a reload keeps
                            // an option already chosen. The default is matched against option Ids,
                            // and with no match the answer stays null. For example, Default "B"
                            // with options "A" and "B" sets option "B" as the answer.
                            if (view.ItemsSource[i].Question.Default != null && view.ItemsSource[i].Question.Answer == null)
                            {
                                view.ItemsSource[i].Question.Answer = view.ItemsSource[i].Question.Options.FirstOrDefault(o => o.Id == view.ItemsSource[i].Question.Default);
                            }

                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            var item = new QuestionDropdownPickerView { BindingContext = view.ItemsSource[i] };
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.Number:
                        {
                            var item = new QuestionNumberView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.Text:
                        {
                            var item = new QuestionTextView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.InfoOnly:
                        {
                            var item = new QuestionInfoView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.SingleImage:
                        {
                            var item = new QuestionSingleImageView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.County:
                        {
                            var item = new QuestionCountyView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.LandType:
                        {
                            var item = new QuestionLandTypeView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.WMA:
                        {
                            var item = new QuestionWMAView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.State:
                        {
                            if (view.ItemsSource[i].Question.Default != null && view.ItemsSource[i].Question.Answer == null)
                            {
                                // State defaults are matched against the state abbreviations in
                                // the configuration, not against the question's options.
                                view.ItemsSource[i].Question.Answer = CoreApp.Config.States.FirstOrDefault(o => o.Abbreviation == view.ItemsSource[i].Question.Default);
                            }

                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            var item = new QuestionStateView { BindingContext = view.ItemsSource[i] };
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.Address:
                        {
                            var item = new QuestionAddressView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;

                            // An empty FormsAddress is set only when there is no address answer
                            // yet, so an entered address survives a rebuild.
                            if (!(view.ItemsSource[i].Question.Answer is FormsAddress))
                                view.ItemsSource[i].Question.Answer = new FormsAddress();

                            item.BindingContext = view.ItemsSource[i];
                            // ParentContext comes from TheStack, the most recently constructed or
                            // rebound control, which is not necessarily the view being loaded.
                            item.ParentContext = TheStack.BindingContext;
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.License:
                        {
                            var item = new QuestionLicenseView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            item.ParentContext = TheStack.BindingContext;
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.GPSCoordinates:
                        {
                            var item = new QuestionGPSCoordinates();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.Photo:
                        {
                            var item = new QuestionPhoto();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            item.BindingContext = view.ItemsSource[i];
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                    case QuestionType.Date:
                        {
                            var item = new QuestionDateView();
                            view.ItemsSource[i].ChangedCommand = changedCommand;
                            try
                            {
                                // The date answer is set to DateTime.MinValue only when it holds no
                                // date yet. An exception here is swallowed, and the view is still added.
                                if (!(view.ItemsSource[i].Question.Answer is DateTime))
                                    view.ItemsSource[i].Question.Answer = DateTime.MinValue;
                                item.BindingContext = view.ItemsSource[i];
                            }
                            catch (Exception) { }
                            view.questionGrid.Children.Add(item, 0, i);
                            break;
                        }
                }
            }

            // Only now that every row exists are the shared Questions pointed at this collection
            // and visibility and filters recomputed.
            Questions = view.ItemsSource;
            RefreshItems();
        }

        /// <summary>
        /// Walks Questions once, in collection order. A question whose condition names a later
        /// question reads that question's IsVisible from the previous refresh, so a chain of
        /// conditions can need more than one refresh to settle.
        /// </summary>
        static void RefreshItems()
        {
            if (Questions == null)
                return;

            foreach (var question in Questions)
            {
                // Conditions combine with AND. Each condition can only clear visible and never
                // restore it, so one failing condition hides the question.
                var visible = true;
                if (question.Question.Conditions?.Count > 0)
                {
                    foreach (var condition in question.Question.Conditions)
                    {
                        // Only a visible question with a matching DtoName counts. If none is
                        // found, the else branch hides this question, so hiding one question also
                        // hides the questions that depend on it.
                        var other = Questions
                            .Where(oq => oq.Question.DtoName == condition.OtherQuestion && oq.IsVisible)
                            .FirstOrDefault();

                        if (other != null)
                        {
                            // Other answer types, and condition types that a branch does not
                            // check, leave visible unchanged. For example, IsEmpty on a dropdown
                            // has no effect.
                            switch (other.Question.Type)
                            {
                                case QuestionType.Dropdown:
                                case QuestionType.YesNo:
                                    {
                                        // Compares the chosen option's Id. With no answer the Id
                                        // is null, so an IsEqual condition hides the question
                                        // unless OtherValue is also null.
                                        if ((((DropdownOption)other.Question.Answer)?.Id == condition.OtherValue && condition.Type == ConditionType.IsNotEqual) ||
                                            (((DropdownOption)other.Question.Answer)?.Id != condition.OtherValue && condition.Type == ConditionType.IsEqual))
                                        {
                                            visible = false;
                                        }

                                        break;
                                    }
                                case QuestionType.Number:
                                case QuestionType.Text:
                                    {
                                        // Number and text answers are compared as strings. For
                                        // example, answer 5 with IsEqual "5" stays visible, while
                                        // IsEqual "05" hides it. Whitespace-only answers count as
                                        // empty for IsEmpty and IsNotEmpty.
                                        if ((other.Question.Answer?.ToString() == condition.OtherValue && condition.Type == ConditionType.IsNotEqual) ||
                                            (other.Question.Answer?.ToString() != condition.OtherValue && condition.Type == ConditionType.IsEqual))
                                        {
                                            visible = false;
                                        }

                                        if ((String.IsNullOrWhiteSpace(other.Question.Answer?.ToString()) && condition.Type == ConditionType.IsNotEmpty) ||
                                            (!String.IsNullOrWhiteSpace(other.Question.Answer?.ToString()) && condition.Type == ConditionType.IsEmpty))
                                        {
                                            visible = false;
                                        }

                                        break;
                                    }
                                case QuestionType.County:
                                    {
                                        // County answers compare their numeric Id as a string. For
                                        // example, county Id 5 with IsEqual "3" gives "5" != "3",
                                        // so the question is hidden. For IsEmpty and IsNotEmpty,
                                        // only a null answer counts as empty.
                                        if (((County)other.Question.Answer)?.Id.ToString() == condition.OtherValue && condition.Type == ConditionType.IsNotEqual ||
                                            (((County)other.Question.Answer)?.Id.ToString() != condition.OtherValue && condition.Type == ConditionType.IsEqual))
                                        {
                                            visible = false;
                                        }

                                        if ((other.Question.Answer == null && condition.Type == ConditionType.IsNotEmpty) ||
                                            (other.Question.Answer != null && condition.Type == ConditionType.IsEmpty))
                                        {
                                            visible = false;
                                        }

                                        break;
                                    }
                                case QuestionType.LandType:
                                    {
                                        // Land type conditions check only IsEqual and IsNotEqual,
                                        // comparing the Id as a string.
                                        if (((LandType)other.Question.Answer)?.Id.ToString() == condition.OtherValue && condition.Type == ConditionType.IsNotEqual ||
                                            (((LandType)other.Question.Answer)?.Id.ToString() != condition.OtherValue && condition.Type == ConditionType.IsEqual))
                                        {
                                            visible = false;
                                        }

                                        break;
                                    }
                            }
                        }
                        else
                        {
                            visible = false;
                        }
                    }
                }

                // Setting IsVisible updates the row height through the binding made in LoadItems.
                question.IsVisible = visible;

                if (visible)
                {
                    // Filters run only for questions that ended up visible after all their
                    // conditions.
                    if (question.Question.Filters?.Count > 0)
                    {
                        foreach (var filter in question.Question.Filters)
                        {
                            var other = Questions.FirstOrDefault(oq =>
                                oq.Question.DtoName == filter.OtherQuestion && oq.IsVisible);

                            if (other != null)
                            {
                                // The filter value is the Id of a County answer. Any other answer
                                // type, or no answer, leaves it at 0.
                                var filterAnswerId = 0;
                                if (other.Question.Type == QuestionType.County)
                                {
                                    var answerid = ((County) other.Question.Answer)?.Id;
                                    if (answerid != null)
                                        filterAnswerId = (int) answerid;
                                }


                                // A WMA question with a chosen county gets its options replaced by
                                // that county's WMAs and keeps its current answer. Every other
                                // case that reaches here clears the answer, and this repeats on
                                // each refresh.
                                if ((filterAnswerId > 0) && (question.Question.Type == QuestionType.WMA))
                                {
                                    question.Question.Options = GetWMAsForCounty(filterAnswerId);
                                }
                                else
                                {
                                    question.Question.Answer = null;
                                }
                            }
                            else
                            {
                                // When the filter's other question is hidden or missing, the
                                // question's options and answer are left untouched.
                                visible = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
