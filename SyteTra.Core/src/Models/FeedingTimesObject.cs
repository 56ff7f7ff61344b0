/*
 * Holds one day's location, sun, moon, period and score data for a place, and tells bound views
 * when any of it changes. Each setter compares the new value with the stored one and returns
 * without raising PropertyChanged when they are equal. Some setters also announce read-only
 * properties computed from them: datadate refreshes the three date strings, the four period
 * strings refresh their formatted labels, and starfile refreshes StarFileImage. The formatted
 * period getters split a raw range on " - " and take an h:mm AM/PM time from each side with a
 * regular expression.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SyteTra.Core.Models
{
	/// <summary>
	/// Feeding Times Response Data
	/// </summary>

    public class FeedingTimesObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Until it is assigned, this holds default(DateTime), and the three date getters format
        /// that value.
        /// </summary>
        DateTime _datadate;
        public DateTime datadate
        {
            get
            {
                return _datadate;
            }
            set
            {
                if (DateTime.Equals(_datadate, value)) return;
                _datadate = value;
                // The derived names are raised before datadate itself. A new date changes all
                // three strings, and without these calls, labels bound to them would keep showing
                // the old date.
                OnPropertyChanged("dateToString");
                OnPropertyChanged("getMonth");
                OnPropertyChanged("getDay");
                OnPropertyChanged("datadate");
            }
        }

        String _zip;
        public string zip
        {
            get
            {
                return _zip;
            }
            set
            {
                // The comparison is ordinal, so values that differ only in letter case count as
                // different and raise the event. String.Equals treats null as equal to null, so
                // assigning null twice raises only once.
                if (String.Equals(_zip, value, StringComparison.Ordinal)) return;
                _zip = value;
                OnPropertyChanged("zip");
            }
        }

        String _city;
        public string city
        {
            get
            {
                return _city;
            }
            set
            {
                if (String.Equals(_city, value, StringComparison.Ordinal)) return;
                _city = value;
                OnPropertyChanged("city");
            }
        }

        String _state;
        public string state
        {
            get
            {
                return _state;
            }
            set
            {
                if (String.Equals(_state, value, StringComparison.Ordinal)) return;
                _state = value;
                OnPropertyChanged("state");
            }
        }

        String _fullstate;
        public string fullstate
        {
            get
            {
                return _fullstate;
            }
            set
            {
                if (String.Equals(_fullstate, value, StringComparison.Ordinal)) return;
                _fullstate = value;
                OnPropertyChanged("fullstate");
            }
        }

        String _sunrise;
        public string sunrise
        {
            get
            {
                return _sunrise;
            }
            set
            {
                // Sun and moon times are stored exactly as given; no getter in this class parses
                // them.
                if (String.Equals(_sunrise, value, StringComparison.Ordinal)) return;
                _sunrise = value;
                OnPropertyChanged("sunrise");
            }
        }

        String _sunset;
        public string sunset
        {
            get
            {
                return _sunset;
            }
            set
            {
                if (String.Equals(_sunset, value, StringComparison.Ordinal)) return;
                _sunset = value;
                OnPropertyChanged("sunset");
            }
        }

        String _moonrise;
        public string moonrise
        {
            get
            {
                return _moonrise;
            }
            set
            {
                if (String.Equals(_moonrise, value, StringComparison.Ordinal)) return;
                _moonrise = value;
                OnPropertyChanged("moonrise");
            }
        }

        String _moonset;
        public string moonset
        {
            get
            {
                return _moonset;
            }
            set
            {
                if (String.Equals(_moonset, value, StringComparison.Ordinal)) return;
                _moonset = value;
                OnPropertyChanged("moonset");
            }
        }

        Double _moonillumperc;
        public double moonillumperc
        {
            get
            {
                return _moonillumperc;
            }
            set
            {
                // Doubles are compared with ==, and NaN never equals itself, so assigning NaN
                // raises PropertyChanged every time, even when the field already holds NaN.
                if (_moonillumperc == value) return;
                _moonillumperc = value;
                OnPropertyChanged("moonillumperc");
            }
        }

        String _geninfo;
        public string geninfo
        {
            get
            {
                return _geninfo;
            }
            set
            {
                if (String.Equals(_geninfo, value, StringComparison.Ordinal)) return;
                _geninfo = value;
                OnPropertyChanged("geninfo");
            }
        }

        String _firstlight;
        public string firstlight
        {
            get
            {
                return _firstlight;
            }
            set
            {
                if (String.Equals(_firstlight, value, StringComparison.Ordinal)) return;
                _firstlight = value;
                OnPropertyChanged("firstlight");
            }
        }

        String _lastlight;
        public string lastlight
        {
            get
            {
                return _lastlight;
            }
            set
            {
                if (String.Equals(_lastlight, value, StringComparison.Ordinal)) return;
                _lastlight = value;
                OnPropertyChanged("lastlight");
            }
        }

        String _moonoverhead;
        public string moonoverhead
        {
            get
            {
                return _moonoverhead;
            }
            set
            {
                if (String.Equals(_moonoverhead, value, StringComparison.Ordinal)) return;
                _moonoverhead = value;
                OnPropertyChanged("moonoverhead");
            }
        }

        String _moonunderfoot;
        public string moonunderfoot
        {
            get
            {
                return _moonunderfoot;
            }
            set
            {
                if (String.Equals(_moonunderfoot, value, StringComparison.Ordinal)) return;
                _moonunderfoot = value;
                OnPropertyChanged("moonunderfoot");
            }
        }

        String _minor1period;
        public string minor1period
        {
            get
            {
                return _minor1period;
            }
            set
            {
                if (String.Equals(_minor1period, value, StringComparison.Ordinal)) return;
                _minor1period = value;
                // FirstMinorPeriod is computed from this field, so its change is announced along
                // with the raw value.
                OnPropertyChanged("FirstMinorPeriod");
                OnPropertyChanged("minor1period");
            }
        }

        String _minor2period;
        public string minor2period
        {
            get
            {
                return _minor2period;
            }
            set
            {
                if (String.Equals(_minor2period, value, StringComparison.Ordinal)) return;
                _minor2period = value;
                // SecondMinorPeriod derives from this field and is refreshed with it.
                OnPropertyChanged("SecondMinorPeriod");
                OnPropertyChanged("minor2period");
            }
        }

        String _overheadperiod;
        public string overheadperiod
        {
            get
            {
                return _overheadperiod;
            }
            set
            {
                if (String.Equals(_overheadperiod, value, StringComparison.Ordinal)) return;
                _overheadperiod = value;
                OnPropertyChanged("overheadperiod");
            }
        }

        String _underfootperiod;
        public string underfootperiod
        {
            get
            {
                return _underfootperiod;
            }
            set
            {
                if (String.Equals(_underfootperiod, value, StringComparison.Ordinal)) return;
                _underfootperiod = value;
                OnPropertyChanged("underfootperiod");
            }
        }

        String _besttime;
        public string besttime
        {
            get
            {
                return _besttime;
            }
            set
            {
                if (String.Equals(_besttime, value, StringComparison.Ordinal)) return;
                _besttime = value;
                OnPropertyChanged("besttime");
            }
        }

        String _timezone;
        public string timezone
        {
            get
            {
                return _timezone;
            }
            set
            {
                if (String.Equals(_timezone, value, StringComparison.Ordinal)) return;
                _timezone = value;
                OnPropertyChanged("timezone");
            }
        }

        Double _latd;
        public double latd
        {
            get
            {
                return _latd;
            }
            set
            {
                // Uses the same == comparison as moonillumperc, so a NaN coordinate is reported on
                // every assignment.
                if (_latd == value) return;
                _latd = value;
                OnPropertyChanged("latd");
            }
        }

        Double _lond;
        public double lond
        {
            get
            {
                return _lond;
            }
            set
            {
                if (_lond == value) return;
                _lond = value;
                OnPropertyChanged("lond");
            }
        }

        int _mornscore;
        public int mornscore
        {
            get
            {
                return _mornscore;
            }
            set
            {
                // int.Equals is plain value equality, so reassigning the same score raises
                // nothing.
                if (_mornscore.Equals(value)) return;
                _mornscore = value;
                OnPropertyChanged("mornscore");
            }
        }

        int _afterscore;
        public int afterscore
        {
            get
            {
                return _afterscore;
            }
            set
            {
                if (_afterscore.Equals(value)) return;
                _afterscore = value;
                OnPropertyChanged("afterscore");
            }
        }

        int _duskscore;
        public int duskscore
        {
            get
            {
                return _duskscore;
            }
            set
            {
                if (_duskscore.Equals(value)) return;
                _duskscore = value;
                OnPropertyChanged("duskscore");
            }
        }

        String _moonarray;
        public string moonarray
        {
            get
            {
                return _moonarray;
            }
            set
            {
                // These array fields are kept as plain strings; this class never splits or parses
                // them.
                if (String.Equals(_moonarray, value, StringComparison.Ordinal)) return;
                _moonarray = value;
                OnPropertyChanged("moonarray");
            }
        }

        String _eventarray;
        public string eventarray
        {
            get
            {
                return _eventarray;
            }
            set
            {
                if (String.Equals(_eventarray, value, StringComparison.Ordinal)) return;
                _eventarray = value;
                OnPropertyChanged("eventarray");
            }
        }

        String _timearray;
        public string timearray
        {
            get
            {
                return _timearray;
            }
            set
            {
                if (String.Equals(_timearray, value, StringComparison.Ordinal)) return;
                _timearray = value;
                OnPropertyChanged("timearray");
            }
        }

        String _starfile;
        public string starfile
        {
            get
            {
                return _starfile;
            }
            set
            {
                if (String.Equals(_starfile, value, StringComparison.Ordinal)) return;
                _starfile = value;
                // StarFileImage puts a fixed resource prefix in front of starfile, so it changes
                // whenever starfile does.
                OnPropertyChanged("StarFileImage");
                OnPropertyChanged("starfile");
            }
        }

        String _phasefile;
        public string phasefile
        {
            get
            {
                return _phasefile;
            }
            set
            {
                if (String.Equals(_phasefile, value, StringComparison.Ordinal)) return;
                _phasefile = value;
                OnPropertyChanged("phasefile");
            }
        }

        String _MoonPhaseText;
        public string MoonPhaseText
        {
            get
            {
                return _MoonPhaseText;
            }
            set
            {
                if (String.Equals(_MoonPhaseText, value, StringComparison.Ordinal)) return;
                _MoonPhaseText = value;
                OnPropertyChanged("MoonPhaseText");
            }
        }

        String _MoonPhaseImage;
        public string MoonPhaseImage
        {
            get
            {
                return _MoonPhaseImage;
            }
            set
            {
                if (String.Equals(_MoonPhaseImage, value, StringComparison.Ordinal)) return;
                _MoonPhaseImage = value;
                OnPropertyChanged("MoonPhaseImage");
            }
        }

        String _CityStateString;
        public string CityStateString
        {
            get
            {
                return _CityStateString;
            }
            set
            {
                if (String.Equals(_CityStateString, value, StringComparison.Ordinal)) return;
                _CityStateString = value;
                OnPropertyChanged("CityStateString");
            }
        }

        String _major1period;
        public string major1period
        {
            get
            {
                return _major1period;
            }
            set
            {
                if (String.Equals(_major1period, value, StringComparison.Ordinal)) return;
                _major1period = value;
               
                // FirstMajorPeriod is rebuilt from this field, so its binding is refreshed first.
                OnPropertyChanged("FirstMajorPeriod");
                OnPropertyChanged("major1period");
            }
        }

        String _major2period;
        public string major2period
        {
            get
            {
                return _major2period;
            }
            set
            {
                if (String.Equals(_major2period, value, StringComparison.Ordinal)) return;
                _major2period = value;
                // SecondMajorPeriod is rebuilt from this field, so its binding is refreshed first.
                OnPropertyChanged("SecondMajorPeriod");
                OnPropertyChanged("major2period");
            }
        }

        double _moonPhasePercentage;
        public double moonPhasePercentage
        {
            get
            {
                return _moonPhasePercentage;
            }
            set
            {
                if (_moonPhasePercentage == value) return;
                _moonPhasePercentage = value;
                OnPropertyChanged("moonPhasePercentage");
            }
        }

        /// <summary>
        /// For a starfile of "a.png" this gives "SyteTra.Core.Resources.a.png". A null starfile
        /// concatenates as empty, leaving just the prefix and its trailing dot.
        /// </summary>
        public string StarFileImage
        {
            get
            {
                return "SyteTra.Core.Resources." + starfile;
            }
        }
        public string dateToString
        {
            get
            {
                // ToString with a pattern uses the current culture, so the month name follows the
                // thread's language. The pattern gives the full month name, the day without a
                // leading zero, a comma and a four-digit year.
                DateTime val = datadate;
                return val.ToString("MMMM d, yyyy");
            }
        }
        public string getMonth
        {
            get
            {
                DateTime val = datadate;
                // Gives only the full month name, in the current culture.
                return val.ToString("MMMM");
            }
        }
        public string getDay
        {
            get
            {
                DateTime val = datadate;
                // Joining the number to an empty string turns it into text without a leading zero:
                // day 5 gives "5" and day 23 gives "23".
                return "" + val.Day;
            }
        }
        public string FirstMajorPeriod
        {
            get
            {
                // Starts as empty text rather than null, so when major1period is exactly "----"
                // this getter returns "", while the other three period getters return null in that
                // case.
                var str = "";
                // Only the exact placeholder "----" skips formatting. A null major1period passes
                // this test, and the Split call below then throws NullReferenceException. A value
                // without " - " splits into one piece, so periodsplit[1] throws
                // ArgumentOutOfRangeException.
                if (major1period != "----")
                {
                    // "6:07 PM - 5:46 AM (2 hour)"
                    var periodsplit = new List<String>(major1period.Split(new String[] { " - " }, StringSplitOptions.None));

                    // Matches one or two hour digits, a colon, two minute digits, one whitespace
                    // character and an upper-case AM or PM. Match finds the first occurrence
                    // anywhere in a piece, so trailing text such as "(2 hour)" is ignored.
                    var reg = new Regex(@"(\d{1,2}\:\d{2}\s(?:A|P)M)");

                    // Trace: "6:07 PM - 5:46 AM (2 hour)" splits into "6:07 PM" and "5:46 AM (2
                    // hour)". String.Format then prints each Match through ToString, which yields
                    // its matched text, giving "1st Major: 6:07 PM - 5:46 AM". A failed match
                    // prints as empty text, for example "1st Major:  - 5:46 AM".
                    var match1 = reg.Match(periodsplit[0]);
                    // "6:07 PM" 

                    var match2 = reg.Match(periodsplit[1]);
                    // "5:46 AM"

                    str = String.Format("1st Major: {0} - {1}", match1, match2);
                }

                return str;
            }
        }
        public string SecondMajorPeriod
        {
            get
            {
                // Stays null when major2period is "----". Otherwise it uses the same split,
                // pattern, and null and short-input behavior as FirstMajorPeriod, with a "2nd
                // Major" label.
                string str = null;
                if (major2period != "----")
                {
                    var periodsplit = new List<String>(major2period.Split(new String[] { " - " }, StringSplitOptions.None));

                    var reg = new Regex(@"(\d{1,2}\:\d{2}\s(?:A|P)M)");

                    var match1 = reg.Match(periodsplit[0]);
                    // "6:07 PM" 

                    var match2 = reg.Match(periodsplit[1]);
                    // "5:46 AM"

                    str = String.Format("2nd Major: {0} - {1}", match1, match2);
                }

                return str;
            }
        }
        public String FirstMinorPeriod
        {
            get
            {
                // Returns null for the "----" placeholder; otherwise it formats minor1period the
                // same way as the major getters.
                string str = null;
                if (minor1period != "----")
                {
                    var periodsplit = new List<String>(minor1period.Split(new String[] { " - " }, StringSplitOptions.None));

                    var reg = new Regex(@"(\d{1,2}\:\d{2}\s(?:A|P)M)");

                    var match1 = reg.Match(periodsplit[0]);
                    // "6:07 PM" 

                    var match2 = reg.Match(periodsplit[1]);
                    // "5:46 AM"

                    str = String.Format("1st Minor: {0} - {1}", match1, match2);
                }

                return str;
            }
        }
        public string SecondMinorPeriod
        {
            get
            {
                // Returns null for "----"; otherwise it formats minor2period with the same split
                // and pattern.
                string str = null;
                if (minor2period != "----")
                {
                    var periodsplit = new List<String>(minor2period.Split(new String[] { " - " }, StringSplitOptions.None));

                    var reg = new Regex(@"(\d{1,2}\:\d{2}\s(?:A|P)M)");

                    var match1 = reg.Match(periodsplit[0]);
                    // "6:07 PM" 

                    var match2 = reg.Match(periodsplit[1]);
                    // "5:46 AM"

                    str = String.Format("2nd Minor: {0} - {1}", match1, match2);
                }

                return str;
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Puts NonSerialized on the field behind the event, so subscribed handlers are left out
        /// when the object is serialized by a serializer that honors this attribute.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected so derived classes can raise notifications with prebuilt event args. With no
        /// subscribers, nothing happens.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) { if (PropertyChanged != null) PropertyChanged(this, eventArgs); }
        /// <summary>
        /// Each setter passes a literal name here. It must match the public property name exactly,
        /// or listeners that filter by name will miss the change.
        /// </summary>
        void OnPropertyChanged(string propertyName) { OnPropertyChanged(new PropertyChangedEventArgs(propertyName)); }
        #endregion
    }
}
