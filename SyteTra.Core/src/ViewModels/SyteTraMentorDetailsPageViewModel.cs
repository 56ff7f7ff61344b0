/*
 * Backs a mentor details page: when navigation delivers a Data object under the "mentor" key, it
 * copies that object's photo, name, bio, availability and equipment into bindable properties. Any
 * null text field is replaced with fixed placeholder text. Each setter returns early when the new
 * value equals the current one, so PropertyChanged fires only on a real change. EmailMentorCommand
 * passes the mentor's email to the platform as a mailto URI, so it reads Mentor and needs
 * OnNavigatedTo to have set it first.
 */
using System;
using System.Net.Http;
using SyteTra.Core.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using SyteTra.Core.Models.Powderhook;
using SyteTra.Logging;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Models;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraMentorDetailsPageViewModel : ViewModelBase
    {

        INavigationService _navigationService;
		ILogService _logService;

        DelegateCommand _emailMentorCommand;
        public DelegateCommand EmailMentorCommand {
            get { return _emailMentorCommand; }
            set
            {
                if (Equals(_emailMentorCommand, value))
                {
                    return;
                }

                _emailMentorCommand = value;
                OnPropertyChanged(nameof(EmailMentorCommand));
            }
        }

        Data _mentor;
        public Data Mentor
        {
            get { return _mentor; }
            set
            {
                if (Equals(_mentor, value))
                {
                    return;
                }

                _mentor = value;
                OnPropertyChanged(nameof(Mentor));
            }
        }

        string _mentorName;
        public string MentorName {
            get {return _mentorName;}
            set {
                // The comparison is culture-sensitive and handles nulls. A name equal to the
                // stored one raises no notification to bound views.
                if(String.Equals(_mentorName, value, StringComparison.CurrentCulture)) {
                    return;
                }
                
                _mentorName = value;
                OnPropertyChanged(nameof(MentorName));
            }
        }

        string _equipment;
        public string Equipment
        {
            get { return _equipment; }
            set
            {
                if (String.Equals(_equipment, value, StringComparison.CurrentCulture))
                {
                    return;
                }

                _equipment = value;
                OnPropertyChanged(nameof(Equipment));
            }
        }

        string _mentorBio;
        public string MentorBio {
            get {return _mentorBio;}
            set {
                if(String.Equals(_mentorBio, value, StringComparison.CurrentCulture)) {
                    return;
                }
                
                _mentorBio = value;
                OnPropertyChanged(nameof(MentorBio));
            }
        }

        string _datesAvailable;
        public string DatesAvailable {
            get {return _datesAvailable;}
            set {
                if(String.Equals(_datesAvailable, value, StringComparison.CurrentCulture)) {
                    return;
                }
                
                _datesAvailable = value;
                OnPropertyChanged(nameof(DatesAvailable));
            }
        }

        string _mentorPhoto;
        public string MentorPhoto {
            get {return _mentorPhoto;}
            set {
                if(String.Equals(_mentorPhoto, value, StringComparison.CurrentCulture)) {
                    return;
                }
                
                _mentorPhoto = value;
                OnPropertyChanged(nameof(MentorPhoto));
            }
        }

        /// <summary>
        /// Set to true only when the mentor has a non-null photo_url, and to false otherwise.
        /// </summary>
        bool _hasProfilePic;
        public bool HasProfilePic {
            get { return _hasProfilePic; }
            set
            {
                if (_hasProfilePic == value)
                {
                    return;
                }

                _hasProfilePic = value;
                OnPropertyChanged(nameof(HasProfilePic));
            }
        }

        /// <summary>
        /// Starts as this resource name string. Nothing in this class changes it after
        /// construction, but the public setter allows it.
        /// </summary>
        string _defaultImage = "SyteTra.Core.Resources.no_image";
        public string DefaultImage {
            get { return _defaultImage; }
            set {
                if (String.Equals(_defaultImage, value, StringComparison.CurrentCulture))
                {
                    return;
                }

                _defaultImage = value;
                OnPropertyChanged(nameof(DefaultImage));
            }
        }

        /// <summary>
        /// _configService has no declaration in this class, so it is a member inherited from
        /// ViewModelBase. The command is built once here and lives as long as the view model.
        /// </summary>
        public SyteTraMentorDetailsPageViewModel(IConfigService configService, IEventAggregator eventAggregator)
            :base(configService, eventAggregator) {
            _configService = configService;
            EmailMentorCommand = new DelegateCommand(EmailMentor);
        }

        public override void OnNavigatedTo(NavigationParameters parameters) {
            base.OnNavigatedTo(parameters);

            // Without a "mentor" key, every display property keeps its earlier or default value.
            if(parameters.ContainsKey("mentor")) {
                // The cast throws InvalidCastException if the parameter holds some other type.
                Mentor = (Data)parameters["mentor"];

                // In the false branch only the flag changes, and MentorPhoto keeps whatever value
                // it held before.
                if(Mentor.photo_url != null) {
                    HasProfilePic = true;
                    MentorPhoto = Mentor.photo_url;
                } else {
                    HasProfilePic = false;
                }

                // ?? tests only for null. A null name shows "No name provided", while an empty
                // string "" is kept and shows as blank.
                MentorName = Mentor.name ?? "No name provided";
                MentorBio = Mentor.bio ?? "No bio provided";
                DatesAvailable = Mentor.dates_available_string ?? "No dates listed for availability";
                Equipment = Mentor.equipment_string ?? "No Equipment Specificed";
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour; it only forwards the call.
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters) {
            base.OnNavigatingTo(parameters);
        }

        public void EmailMentor () {
            Device.OpenUri(new Uri(string.Format("mailto:{0}", Mentor.email ?? "")));
        }

    }
}
