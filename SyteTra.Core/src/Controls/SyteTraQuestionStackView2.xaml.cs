/*
 * Builds a vertical form from a collection of QuestionHelper items, giving each item a grid row
 * and a view chosen by its question type. Setting ItemsSource triggers LoadItems, which rebuilds
 * the grid, fills in default answers and wires each item's commands, then calls RefreshItems.
 * RefreshItems sets each question's IsVisible from its conditions on other questions, and narrows
 * WMA options to a chosen county through GetWMAsForCounty. A static TheStack reference points at
 * the control last constructed or re-sourced, and the address and license views take their
 * ParentContext from its BindingContext.
 */
using SyteTra.Core.Controls.Forms;
using SyteTra.Core.Converters;
using SyteTra.Core.Models;
using SyteTra.Core.Models.Forms;
using SyteTra.Core.Services;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Logging;

namespace SyteTra.Core.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyteTraQuestionStackView2 : ContentView
	{
		/// <summary>
		/// The commands are created here so that LoadItems can hand them to every item it builds.
		/// </summary>
		public SyteTraQuestionStackView2()
		{
			InitializeComponent();
			// The info command is static, so each new instance replaces it for every stack; each
			// stack has its own answer-changed command, which refreshes only its own questions.
			AnswerChangedCommand = new DelegateCommand(OnAnswerChangedCommand);
			InfoButtonCommand = new DelegateCommand<Object>(OnInfoButtonCommand);
            TheStack = this;
		}

		public static readonly BindableProperty ParentContextProperty =
			BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(SyteTraQuestionStackView2), null, BindingMode.TwoWay,
				null, OnParentContextPropertyChanged);

		/// <summary>
		/// The setter skips equal values, so the write-back from OnParentContextPropertyChanged
		/// stops without recursing.
		/// </summary>
		public object ParentContext
		{
			get { return GetValue(ParentContextProperty); }
			set
			{
				if (Equals(ParentContext, value)) { return; }
				SetValue(ParentContextProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// This runs after the new value is already stored, so assigning it again hits the Equals
		/// guard in the setter and returns. A null new value is ignored.
		/// </summary>
		private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue != oldValue && newValue != null)
			{
				(bindable as SyteTraQuestionStackView2).ParentContext = newValue;
			}
		}

		private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
            // This re-points the shared stack at the control whose ItemsSource just changed.
            TheStack = (SyteTraQuestionStackView2)bindable;
			// A collection that raises change events gets a handler, and each add, remove or reset
			// then rebuilds the whole grid through LoadItems.
			var notifyCollection = newValue as INotifyCollectionChanged;
            if (notifyCollection != null)
            {
				notifyCollection.CollectionChanged += (a, b) => { LoadItems(bindable); };
			}
            else
            {
                // ItemsSource is typed as ObservableCollection, which raises change events, so
                // this branch runs only when the new value is null. It empties the grid of the
                // control that TheStack now points at.
                TheStack.questionGrid2.Children.Clear();
                TheStack.questionGrid2.RowDefinitions.Clear();
            }
            // The grid is built once right away for the new source, and LoadItems returns early
            // when that source is null.
            LoadItems(bindable);
		}

		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(ObservableCollection<QuestionHelper>), typeof(SyteTraQuestionStackView2),
				null, BindingMode.TwoWay, null, OnItemsSourceChanged);

		public ObservableCollection<QuestionHelper> ItemsSource
		{
			get { return (ObservableCollection<QuestionHelper>)GetValue(ItemsSourceProperty); }
			set
			{
				if (Equals(ItemsSource, value)) { return; }
				SetValue(ItemsSourceProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The stack and the info command are static, so all instances share them. The
		/// answer-changed command belongs to each stack.
		/// </summary>
		private static SyteTraQuestionStackView2 TheStack { get; set; }
		private DelegateCommand AnswerChangedCommand { get; set; }
		private static DelegateCommand<Object> InfoButtonCommand { get; set; }

		/// <summary>
		/// This command is set as ChangedCommand on every item of this stack, so an answer change
		/// in one question re-evaluates visibility and filters for all questions in ItemsSource.
		/// </summary>
		void OnAnswerChangedCommand()
		{
			RefreshItems(ItemsSource);
		}

		/// <summary>
		/// Info buttons pass their QuestionHelper as the parameter, and any other parameter is
		/// ignored. A null or malformed ButtonLink makes the Uri constructor throw.
		/// </summary>
		void OnInfoButtonCommand(Object obj)
		{
			QuestionHelper selectedQuestion = obj as QuestionHelper;
			if (selectedQuestion != null)
            {
                Device.OpenUri(new Uri(selectedQuestion.Question.ButtonLink));
            }
		}

		/// <summary>
		/// The grid is rebuilt from scratch: rows and children are cleared, then item i gets row i
		/// in column 0, so row order follows collection order.
		/// </summary>
		static void LoadItems(BindableObject bindable)
		{
			SyteTraQuestionStackView2 questionsListView = (SyteTraQuestionStackView2)bindable;
			if (questionsListView.ItemsSource == null) { return; }
			questionsListView.questionGrid2.Children.Clear();
            questionsListView.questionGrid2.RowDefinitions.Clear();
			for (int i = 0; i < questionsListView.ItemsSource.Count; i++)
			{
                var r = new RowDefinition();
                r.BindingContext = questionsListView.ItemsSource[i];
                // Each row's height is bound to its item's IsVisible through
                // VisibilityToGridLengthConverter, so the visibility that RefreshItems stores
                // drives the row's size.
                r.SetBinding(RowDefinition.HeightProperty, new Binding("IsVisible", converter: new VisibilityToGridLengthConverter()));
                questionsListView.questionGrid2.RowDefinitions.Add(r);

                questionsListView.ItemsSource[i].InfoCommand = InfoButtonCommand;
				// A question type without a case here still gets a row and an InfoCommand, but no
				// view and no ChangedCommand.
				switch (questionsListView.ItemsSource[i].Question.Type)
                {
                    case QuestionType.YesNo:
					case QuestionType.Dropdown:
						// A default applies only while the question has no answer. The answer
						// becomes the option whose Id equals Default, or null when none matches.
						if (questionsListView.ItemsSource[i].Question.Default != null && questionsListView.ItemsSource[i].Question.Answer == null)
						{
							questionsListView.ItemsSource[i].Question.Answer =
								questionsListView.ItemsSource[i].Question.Options.FirstOrDefault(o => o.Id == questionsListView.ItemsSource[i].Question.Default);
						}
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						QuestionDropdownPickerView dropdownQuestion = new QuestionDropdownPickerView();
						dropdownQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(dropdownQuestion, 0, i);
						break;
					case QuestionType.Number:
						QuestionNumberView numberQuestion = new QuestionNumberView();
                        questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						numberQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(numberQuestion, 0, i);
						break;
					case QuestionType.Text:
						QuestionTextView textQuestion = new QuestionTextView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						textQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(textQuestion, 0, i);
						break;
					case QuestionType.InfoOnly:
						QuestionInfoView infoQuestion = new QuestionInfoView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						infoQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(infoQuestion, 0, i);
						break;
					case QuestionType.SingleImage:
						QuestionSingleImageView imageQuestion = new QuestionSingleImageView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						imageQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(imageQuestion, 0, i);
						break;
					case QuestionType.County:
						QuestionCountyView countyQuestion = new QuestionCountyView();
                        questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
                        countyQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(countyQuestion, 0, i);
						break;
					case QuestionType.LandType:
						QuestionLandTypeView landTypeQuestion = new QuestionLandTypeView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						landTypeQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(landTypeQuestion, 0, i);
						break;
					case QuestionType.WMA:
						QuestionWMAView wmaQuestion = new QuestionWMAView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
                        wmaQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(wmaQuestion, 0, i);
						break;
					case QuestionType.State:
						// State defaults are matched on Abbreviation against the states in the app
						// config, not against the question's options.
						if (questionsListView.ItemsSource[i].Question.Default != null && questionsListView.ItemsSource[i].Question.Answer == null)
						{
							questionsListView.ItemsSource[i].Question.Answer =
								CoreApp.Config.States.FirstOrDefault(o => o.Abbreviation == questionsListView.ItemsSource[i].Question.Default);
						}
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						QuestionStateView stateQuestion = new QuestionStateView();
						stateQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(stateQuestion, 0, i);
						break;
					case QuestionType.Address:
						QuestionAddressView addrQuestion = new QuestionAddressView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						// Every rebuild replaces the answer with a new FormsAddress, so a previous
						// address answer is discarded whenever the collection changes.
						questionsListView.ItemsSource[i].Question.Answer = new FormsAddress();
						addrQuestion.BindingContext = questionsListView.ItemsSource[i];
						// TheStack is the stack last assigned in a constructor or ItemsSource
						// change, which need not be questionsListView.
						addrQuestion.ParentContext = TheStack.BindingContext;
						questionsListView.questionGrid2.Children.Add(addrQuestion, 0, i);
						break;
					case QuestionType.License:
						QuestionLicenseView licenseQuestion = new QuestionLicenseView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						licenseQuestion.BindingContext = questionsListView.ItemsSource[i];
						licenseQuestion.ParentContext = TheStack.BindingContext;
						questionsListView.questionGrid2.Children.Add(licenseQuestion, 0, i);
						break;
					case QuestionType.GPSCoordinates:
						QuestionGPSCoordinates gpsQuestion = new QuestionGPSCoordinates();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						gpsQuestion.BindingContext = questionsListView.ItemsSource[i];
						questionsListView.questionGrid2.Children.Add(gpsQuestion, 0, i);
						break;
					case QuestionType.Date:
						QuestionDateView dateQuestion = new QuestionDateView();
						questionsListView.ItemsSource[i].ChangedCommand = questionsListView.AnswerChangedCommand;
						try
						{
							// Each rebuild resets the date answer to DateTime.MinValue before
							// binding. An exception here is swallowed and the view is still added,
							// possibly without a binding context.
							questionsListView.ItemsSource[i].Question.Answer = DateTime.MinValue;
							dateQuestion.BindingContext = questionsListView.ItemsSource[i];
						}
						catch (Exception)
						{
						}
						questionsListView.questionGrid2.Children.Add(dateQuestion, 0, i);
						break;
				}
			}
			// Visibility is computed only after every row exists, because conditions look up other
			// questions across the whole collection.
			RefreshItems(questionsListView.ItemsSource);
		}

		/// <summary>
		/// Questions are walked in collection order, and a condition finds its other question by
		/// DtoName only among currently visible questions. A question later in the list is
		/// therefore seen with the IsVisible left by the previous refresh. Conditions combine with
		/// AND: any single failed condition hides the question.
		/// </summary>
		static void RefreshItems(ObservableCollection<QuestionHelper> questions)
		{
            if (questions == null) { return; }
			foreach (var question in questions)
			{
                bool isVisible = true;
				// A question with ExtraQuestionCounties skips its conditions entirely.
				if (question.Question.Conditions?.Count > 0 && question.Question.ExtraQuestionCounties == null)
				{
					foreach (var condition in question.Question.Conditions)
					{
						var otherQuestion = questions.Where(oq => oq.Question.DtoName == condition.OtherQuestion && oq.IsVisible).FirstOrDefault();
						if (otherQuestion != null)
						{
							switch (otherQuestion.Question.Type)
							{
								case QuestionType.Dropdown:
								case QuestionType.YesNo:
									// For dropdowns only IsEqual and IsNotEqual are checked,
									// against the selected option's Id. For example, IsEqual with
									// OtherValue "Y" hides the question while the other answer's
									// Id is anything else, including no answer at all.
									if (((DropdownOption)otherQuestion.Question.Answer)?.Id == condition.OtherValue &&
										condition.Type == ConditionType.IsNotEqual ||
										((DropdownOption)otherQuestion.Question.Answer)?.Id != condition.OtherValue &&
										condition.Type == ConditionType.IsEqual)
									{
										isVisible = false;
									}
									break;
								case QuestionType.Number:
								case QuestionType.Text:
									// Number and text answers compare their string form. They also
									// support IsEmpty and IsNotEmpty, where a whitespace-only
									// answer counts as empty.
									if (otherQuestion.Question.Answer?.ToString() == condition.OtherValue &&
										condition.Type == ConditionType.IsNotEqual ||
										otherQuestion.Question.Answer?.ToString() != condition.OtherValue &&
										condition.Type == ConditionType.IsEqual)
									{
										isVisible = false;
									}
									if (string.IsNullOrWhiteSpace(otherQuestion.Question.Answer?.ToString()) &&
										condition.Type == ConditionType.IsNotEmpty ||
										!string.IsNullOrWhiteSpace(otherQuestion.Question.Answer?.ToString()) &&
										condition.Type == ConditionType.IsEmpty)
									{
										isVisible = false;
									}
									break;
								case QuestionType.County:
									// Counties compare their numeric Id as text, and the emptiness
									// checks test only whether an answer object exists.
									if (((County)otherQuestion.Question.Answer)?.Id.ToString() == condition.OtherValue &&
										condition.Type == ConditionType.IsNotEqual ||
										((County)otherQuestion.Question.Answer)?.Id.ToString() != condition.OtherValue &&
										condition.Type == ConditionType.IsEqual)
									{
										isVisible = false;
									}
									if (otherQuestion.Question.Answer != null &&
										condition.Type == ConditionType.IsNotEmpty ||
										otherQuestion.Question.Answer == null &&
										condition.Type == ConditionType.IsEmpty)
									{
										isVisible = false;
									}
									break;
								case QuestionType.LandType:
									// Land types support only the equality checks on Id.
									// Other-question types without a case here impose no
									// condition.
									if (((LandType)otherQuestion.Question.Answer)?.Id.ToString() == condition.OtherValue &&
										condition.Type == ConditionType.IsNotEqual ||
										((LandType)otherQuestion.Question.Answer)?.Id.ToString() != condition.OtherValue &&
										condition.Type == ConditionType.IsEqual)
									{
										isVisible = false;
									}
									break;
							}
						}
						else
						{
							// Hide any question that includes a condition regarding a hidden question.
							isVisible = false;
						}
					}
                }
                if (question.Question.ExtraQuestionCounties != null)
                {
                    // Such a question keeps whatever IsVisible it already had.
                    isVisible = question.IsVisible;    
                }
				question.IsVisible = isVisible;
                if (isVisible)
				{
					// Filters run only for visible questions, and only after IsVisible has already
					// been stored.
					if (question.Question.Filters?.Count > 0)
					{
						foreach (var filter in question.Question.Filters)
						{
							var otherQuestion = questions.Where(oq => oq.Question.DtoName == filter.OtherQuestion && oq.IsVisible).FirstOrDefault();
							if (otherQuestion != null)
							{
								int questionCounty = 0;
								// Only an answered County other-question yields an id above zero.
								// For example, a WMA question filtered on a county answered with
								// Id 12 gets the areas linked to 12 as its options. With the
								// county unanswered, or for any non-WMA question, the current
								// answer is set to null on every refresh.
								if (otherQuestion.Question.Type == QuestionType.County)
								{
                                    questionCounty = ((County)otherQuestion.Question.Answer)?.Id ?? 0;
								}
								if (questionCounty > 0 && question.Question.Type == QuestionType.WMA)
								{
									question.Question.Options = GetWMAsForCounty(questionCounty);
								}
                                else
                                {
                                    question.Question.Answer = null;
                                }
							}
							else
							{
                                isVisible = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This joins WMACounties on CountyCode to WildlifeManagementAreas on WMAID, producing one
		/// option per matching area with the WMAID as text Id and the name as Text. The options are
		/// sorted by name, and a county with no links gives an empty list.
		/// </summary>
		static List<DropdownOption> GetWMAsForCounty(int filterId)
		{
            List<DropdownOption> wmas = new List<DropdownOption>();
			List<WMACounty> wc = CoreApp.Config.WMACounties.Where(x => x.CountyCode == filterId).ToList();
			foreach (WMA wma in CoreApp.Config.WildlifeManagementAreas.Where(x => wc.Any(y => y.WMAID == x.WMAID)).ToList())
			{
                wmas.Add(new DropdownOption { Id = wma.WMAID.ToString(), Text = wma.WMAName });
			}
			return wmas.OrderBy(x => x.Text).ToList();
		}
	}
}
