/*
 * A Xamarin.Forms view that edits a date through three text entries for month, day and year, kept
 * in sync with a two-way bindable Date. Typing into an entry runs its TextChanged handler. The
 * handler trims over-long input, moves focus with a MessagingCenter "Focus" message and calls
 * SetDate, which parses all three entries into Date. Setting Date from outside writes the padded
 * parts back into the entries on the main thread and raises the static DateChanged event. Empty or
 * incomplete input sets Date to DateTime.MinValue, which the Date callback treats as no date.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomDateEntryView : ContentView
    {
        /// <summary>
        /// Defaults to true, and any change is copied onto all three entries by
        /// OnIsEnabledPropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create("IsEnabled", typeof(bool), typeof(CustomDateEntryView), true, BindingMode.TwoWay, propertyChanged: OnIsEnabledPropertyChanged);

        public bool IsEnabled
        {
            set
            {
                // An unchanged value skips SetValue, so neither the property-changed callback nor
                // OnPropertyChanged runs.
                if (IsEnabled == value)
                    return;

                SetValue(IsEnabledProperty, value);
                OnPropertyChanged(nameof(IsEnabled));
            }
            get
            {
                return (bool)GetValue(IsEnabledProperty);
            }
        }

        static void OnIsEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The entry updates are queued to the main thread, so they run after the setter has
            // already returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var dateEntryView = (CustomDateEntryView)bindable;

                    // Control enabled state here
                    dateEntryView.MonthEntry.IsEnabled = (bool) newValue;
                    dateEntryView.DayEntry.IsEnabled = (bool) newValue;
                    dateEntryView.YearEntry.IsEnabled = (bool) newValue;
                }
                catch { }
            });
        }
        
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create("Date", typeof(DateTime), typeof(CustomDateEntryView), default(DateTime), BindingMode.TwoWay, propertyChanged: OnDatePropertyChanged);

        public DateTime Date
        {
            set
            {
                if (DateTime.Equals(Date, value))
                    return;

                SetValue(DateProperty, value);
                OnPropertyChanged(nameof(Date));
            }
            get
            {
                return (DateTime)GetValue(DateProperty);
            }
        }
        
        static void OnDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // MinValue means no date here, so clearing one entry leaves the text of the other two
            // untouched. For example, emptying the day entry sets Date to MinValue, and this guard
            // skips both the rewrite and the event.
            if (oldValue != newValue && (DateTime)newValue != DateTime.MinValue)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        var dateEntryView = (CustomDateEntryView)bindable;

                        // Set text to new date values
                        dateEntryView.isSettingText = true;
                        dateEntryView.MonthEntry.Text = ((DateTime)newValue).Month.ToString("00");
                        dateEntryView.DayEntry.Text = ((DateTime)newValue).Day.ToString("00");
                        dateEntryView.YearEntry.Text = ((DateTime)newValue).Year.ToString();
                        dateEntryView.isSettingText = false;

                        // Fire changed event
                        DateChanged?.Invoke(bindable, new DateChangedEventArgs((DateTime)oldValue, (DateTime)newValue));
                    }
                    catch { }
                });
            }
        }

        private bool isSettingText;

        /// <summary>
        /// The event is static, so subscribers get changes from every instance, with the view
        /// passed as sender.
        /// </summary>
        public static event EventHandler<DateChangedEventArgs> DateChanged;

        public CustomDateEntryView()
        {
            InitializeComponent();

            MonthEntry.TextChanged += MonthEntry_TextChanged;
            DayEntry.TextChanged += DayEntry_TextChanged;
            YearEntry.TextChanged += YearEntry_TextChanged;

            // Passing this as the source limits handling to messages this instance sends, so
            // several date views don't move each other's focus. Matching ignores case, and unknown
            // values do nothing.
            MessagingCenter.Subscribe<CustomDateEntryView, string>(this, "Focus", (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        switch (args.ToUpper())
                        {
                            case "MONTH":
                                MonthEntry.Focus();
                                break;
                            case "DAY":
                                DayEntry.Focus();
                                break;
                            case "YEAR":
                                YearEntry.Focus();
                                break;
                        }
                    }
                    catch { }
                });
            }, this);
        }

        ~CustomDateEntryView()
        {
            MonthEntry.TextChanged -= MonthEntry_TextChanged;
            DayEntry.TextChanged -= DayEntry_TextChanged;
            YearEntry.TextChanged -= YearEntry_TextChanged;
        }

        private void MonthEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    Date = DateTime.MinValue;
                    return;
                }

                // Restoring the old text raises TextChanged again, but this call goes on with the
                // long value. For example, "123" then fails the 1–12 range check below.
                if (e.NewTextValue.Length > 2)
                {
                    MonthEntry.Text = e.OldTextValue;
                }

                if (int.TryParse(e.NewTextValue, out int monthInt))
                {
                    // Only a two-digit month from 01 to 12 moves on to the day entry and rebuilds
                    // the date. A single "1" waits for a second digit.
                    if (monthInt > 0 && monthInt < 13 && e.NewTextValue.Length == 2 && !isSettingText)
                    {
                        MessagingCenter.Send(this, "Focus", "DAY");
                        SetDate();
                    }
                }
            }
            catch { }
        }

        private void DayEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    Date = DateTime.MinValue;
                    return;
                }

                if (e.NewTextValue.Length > 2)
                {
                    DayEntry.Text = e.OldTextValue;
                }

                // Focus jumps only on the step from one to two characters, so text that arrives as
                // two digits at once doesn't move focus.
                if (e.NewTextValue.Length == 2 && e.OldTextValue != null && e.OldTextValue.Length == 1)
                {
                    MessagingCenter.Send(this, "Focus", "YEAR");
                    SetDate();
                }
            }
            catch { }
        }

        private void YearEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    Date = DateTime.MinValue;
                    return;
                }

                if (e.NewTextValue.Length > 4)
                {
                    YearEntry.Text = e.OldTextValue;
                }

                // Only a four-digit year builds the date. Anything shorter clears Date to
                // MinValue.
                if (e.NewTextValue.Length == 4)
                {
                    SetDate();
                }
                else
                {
                    Date = DateTime.MinValue;
                }
            }
            catch { }
        }

        void SetDate()
        {
            try
            {
                // TryParse leaves 0 for unparseable text, and a zero or out-of-range part makes
                // the DateTime constructor throw. The catch turns that into MinValue. For example,
                // month 02, day 30, year 2023 gives MinValue.
                int.TryParse(DayEntry.Text, out int day);
                int.TryParse(MonthEntry.Text, out int month);
                int.TryParse(YearEntry.Text, out int year);

                Date = new DateTime(year, month, day);
            }
            catch (Exception)
            {
                Date = DateTime.MinValue;
            }
        }
    }
}
