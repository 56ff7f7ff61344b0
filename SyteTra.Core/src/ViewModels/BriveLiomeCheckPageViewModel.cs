/*
 * Drives the game-check form page. It reads the game-check section of the local configuration and
 * lets the user pick a license holder, species, county, land type, WMA and DMU. It collects
 * answers to the species, CWD and location-dependent question lists, validates them and builds a
 * GameCheckData record. Selection setters cascade: a species change resets the county and rebuilds
 * the county list, questions and date window, a county change rebuilds land types, CWD questions
 * and the WMA and DMU lists, and land type and WMA changes regroup LandDependentQuestion. Saving
 * runs SaveCommand, ConfirmSave, SaveGameCheck and ValidateData in that order, then sends the
 * record when online or stores it unsent when offline.
 */
using SyteTra.Core.Models;
using SyteTra.Core.Controls;
using Xamarin.Forms.Maps;
using ImageCircle.Forms.Plugin.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Acr.UserDialogs;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Events;
using SyteTra.Core.Controls.Forms;
using System.Diagnostics;

namespace SyteTra.Core.ViewModels
{
	public class BriveLiomeCheckPageViewModel : LocationViewModelBase
	{
		/// <summary>
		/// Source tag passed to _logService.Track by the constructor and DoNavigatedTo, so log
		/// entries from this page can be told apart.
		/// </summary>
		private string LOG_SOURCE = "OGC_PAGE";

		/// <summary>
		/// Re-entry flag for SaveGameCheck. It is set before validation, cleared when validation
		/// fails and cleared again after the send or offline store finishes, so a second Save tap
		/// while the first is still awaiting returns without doing anything.
		/// </summary>
		private bool _savingGameCheck;

		#region Properties

		/// <summary>
		/// Each property from here to the end of the region stores its value, returns early when
		/// the value is unchanged and otherwise raises PropertyChanged; only HarvestTag does more.
		/// Lists are compared by reference, so a list edited in place raises nothing and a new list
		/// must be assigned.
		/// </summary>
		private bool _showRequiredAsterisk;
		public bool ShowRequiredAsterisk
		{
			get => _showRequiredAsterisk;
			set
			{
				if (_showRequiredAsterisk == value) return;
				_showRequiredAsterisk = value; OnPropertyChanged();
			}
		}

		/// <summary>
		/// Counties shown in the county picker. The SelectedSpecies setter replaces it with the
		/// species' AllowedCounties resolved through FilterSpeciesCounties, or with the full
		/// AppConfig.Counties when the species has no such list or no species is chosen.
		/// </summary>
		private List<County> _countyList = new List<County>();
		public List<County> CountyList
		{
			get => _countyList;
			set
			{
				if (Equals(_countyList, value))
					return;
				_countyList = value;
				OnPropertyChanged();
			}
		}

		private bool _refreshingQuestions;
		private bool RefreshingQuestions
		{
			get => _refreshingQuestions;
			set
			{
				if (_refreshingQuestions == value) return;
				_refreshingQuestions = value; OnPropertyChanged();
			}
		}

		/// <summary>
		/// Whole local configuration, read once in the constructor; county, land type, WMA, DMU,
		/// CWD and tab-bar data all come from it.
		/// </summary>
		private Config _appConfig;
		public Config AppConfig
		{
			get => _appConfig;
			set
			{
				if (Equals(_appConfig, value))
					return;
				_appConfig = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The GameCheckData section of AppConfig, holding this page's titles, messages, redirects
		/// and feature flags such as RestrictHarvestDate, GetTime and ShowTagLookup.
		/// </summary>
		private GameCheckConfig _config;
		public GameCheckConfig Config
		{
			get => _config;
			set
			{
				if (Equals(_config, value))
					return;
				_config = value;
				OnPropertyChanged();
			}
		}


		private string _pageBackgroundImage;
		public string PageBackgroundImage
		{
			get => _pageBackgroundImage;
			set
			{
				if (string.Equals(_pageBackgroundImage, value))
					return;
				_pageBackgroundImage = value;
				OnPropertyChanged();
			}
		}

		private bool _showHarvestTagHeader;

		public bool ShowHarvestTagHeader
		{
			get => _showHarvestTagHeader;
			set { if (_showHarvestTagHeader == value) return; _showHarvestTagHeader = value; OnPropertyChanged(); }
		}


		private bool _showTopButtonSection;
		public bool ShowTopButtonSection
		{
			get => _showTopButtonSection;
			set
			{
				if (_showTopButtonSection == value) return;
				_showTopButtonSection = value; OnPropertyChanged();
			}
		}

		private DateTime _harvestDate;
		public DateTime HarvestDate
		{
			get => _harvestDate;
			set
			{
				if (DateTime.Equals(_harvestDate, value))
					return;
				_harvestDate = value;
				OnPropertyChanged();
			}
		}

		private DateTime _harvestMinDate;
		public DateTime HarvestMinDate
		{
			get => _harvestMinDate;
			set
			{
				if (DateTime.Equals(_harvestMinDate, value))
					return;
				_harvestMinDate = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Starts as today's date at midnight; the constructor and the SelectedSpecies setter
		/// overwrite it with the current date and time when RestrictHarvestDate is on.
		/// </summary>
		private DateTime _harvestMaxDate = DateTime.Now.Date;
		public DateTime HarvestMaxDate
		{
			get => _harvestMaxDate;
			set
			{
				if (DateTime.Equals(_harvestMaxDate, value))
					return;
				_harvestMaxDate = value;
				OnPropertyChanged();
			}
		}

		private bool _restrictLicenseHolder;
		public bool RestrictLicenseHolder
		{
			get => _restrictLicenseHolder;
			set
			{
				if (_restrictLicenseHolder == value) return;
				_restrictLicenseHolder = value; OnPropertyChanged();
			}
		}

		private List<Species> _species;
		public List<Species> Species
		{
			get => _species;
			set
			{
				if (Equals(_species, value))
					return;
				_species = value;
				OnPropertyChanged();
			}
		}

		private bool _restrictSpecies;
		public bool RestrictSpecies
		{
			get => _restrictSpecies;
			set
			{
				if (_restrictSpecies == value) return;
				_restrictSpecies = value; OnPropertyChanged();
			}
		}

		private bool _showHarvestCounty;
		public bool ShowHarvestCounty
		{
			get => _showHarvestCounty;
			set
			{
				if (_showHarvestCounty == value) return;
				_showHarvestCounty = value; OnPropertyChanged();
			}
		}

        private bool _showHarvestDate;
        public bool ShowHarvestDate
        {
            get => _showHarvestDate;
            set
            {
                if (_showHarvestDate == value) return;
                _showHarvestDate = value; OnPropertyChanged();
            }
        }

		/// <summary>
		/// Filled from the GPSCoordinates navigation parameter in DoNavigatedTo and turned into
		/// GPSCoordinatesString for the DeerMapQuestion answer.
		/// </summary>
		private Position _gpsCoordinates;
		public Position GPSCoordinates
		{
			get => _gpsCoordinates;
			set
			{
				if (_gpsCoordinates == value) return;
				_gpsCoordinates = value;
				OnPropertyChanged();
			}
		}

		private bool _showSpeciesDropdown;
		public bool ShowSpeciesDropdown
		{
			get => _showSpeciesDropdown;
			set
			{
				if (_showSpeciesDropdown == value) return;
				_showSpeciesDropdown = value; OnPropertyChanged();
			}
		}
		/// <summary>
		/// Land types offered in the land type picker: the full AppConfig list, narrowed by the
		/// species' AllowedLandTypes, by the county's DefaultLandTypes or to non-public types in
		/// the SelectedCounty setter.
		/// </summary>
		private List<LandType> _landTypes;
		public List<LandType> LandTypes
		{
			get => _landTypes;
			set
			{
				if (Equals(_landTypes, value))
					return;
				_landTypes = value;
				OnPropertyChanged();
			}
		}

		private string _lookupTagNumber;
		public string LookupTagNumber
		{
			get => _lookupTagNumber;
			set
			{
				if (string.Equals(_lookupTagNumber, value))
					return;
				_lookupTagNumber = value;
				OnPropertyChanged();
			}
		}

		private bool _isAcknowledgementCheckboxVisible;
		public bool IsAcknowledgementCheckboxVisible
		{
			get => _isAcknowledgementCheckboxVisible;
			set
			{
				if (_isAcknowledgementCheckboxVisible == value) return;
				_isAcknowledgementCheckboxVisible = value; OnPropertyChanged();
			}
		}

		private bool _isAcknowledgementCheckboxChecked;
		public bool IsAcknowledgementCheckboxChecked
		{
			get => _isAcknowledgementCheckboxChecked;
			set
			{
				if (_isAcknowledgementCheckboxChecked == value) return;
				_isAcknowledgementCheckboxChecked = value; OnPropertyChanged();
			}
		}

		private string _acknowledgementLabel = "";
		public string AcknowledgementLabel
		{
			get => _acknowledgementLabel;
			set
			{
				if (string.Equals(_acknowledgementLabel, value))
					return;
				_acknowledgementLabel = value;
				OnPropertyChanged();
			}
		}

		private string _acknowledgementErrorText = "";
		public string AcknowledgementErrorText
		{
			get => _acknowledgementErrorText;
			set
			{
				if (string.Equals(_acknowledgementErrorText, value))
					return;
				_acknowledgementErrorText = value;
				OnPropertyChanged();
			}
		}

        private string _countyDropdownTitle = "";
		public string CountyDropdownTitle
		{
			get => _countyDropdownTitle;
			set
			{
				if (string.Equals(_countyDropdownTitle, value))
					return;
				_countyDropdownTitle = value;
				OnPropertyChanged();
			}
		}

		private LocationModel _locationModel;
		public LocationModel locationModel
		{
			get => _locationModel;
			set
			{
				if (Equals(_locationModel, value))
					return;
				_locationModel = value;
				OnPropertyChanged();
			}
		}

		private Position _harvestCoordinates;
		public Position HarvestCoordinates
		{
			get => _harvestCoordinates;
			set
			{
				if (_harvestCoordinates == value) return;
				_harvestCoordinates = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Setting a tag locks the license holder. When Config.Species has a species with the tag's
		/// SpeciesId, it also shows the species picker, selects that species and locks it. A null
		/// value is ignored and leaves the current tag in place.
		/// </summary>
		private StoredHarvestTag _harvestTag;
		public StoredHarvestTag HarvestTag
		{
			get => _harvestTag;
			set
			{
				if (Equals(_harvestTag, value))
					return;
				if(value != null)
				{
					_harvestTag = value;
					OnPropertyChanged();
					// The lookup runs over Config.Species, which includes species that are not
					// Enabled.
					Species species = Config.Species.FirstOrDefault(x => x.Id == _harvestTag.SpeciesId);
					if (species != null)
					{
						ShowSpeciesDropdown = true;
						// Selecting the species runs its full setter cascade, which clears the
						// county and land type and rebuilds the question list before
						// RestrictSpecies locks the picker.
						SelectedSpecies = species;
						RestrictSpecies = true;
					}
					
					RestrictLicenseHolder = true;
				}
			}
		}

		private List<StoredHarvestTag> _harvestTags;
		public List<StoredHarvestTag> HarvestTags
		{
			get => _harvestTags;
			set
			{
				if (Equals(_harvestTags, value))
					return;
				_harvestTags = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// True when a tag lookup found in-season tags of more than one license type; cleared at
		/// the start of each lookup and whenever SelectedLicense changes.
		/// </summary>
		private bool _hasDuplicateTags;
		public bool HasDuplicateTags
		{
			get => _hasDuplicateTags;
			set
			{
				if (_hasDuplicateTags == value) return;
				_hasDuplicateTags = value; OnPropertyChanged();
			}
		}

		private bool _showGameCheckAlert;
		public bool ShowGameCheckAlert
		{
			get => _showGameCheckAlert;
			set
			{
				if (_showGameCheckAlert == value) return;
				_showGameCheckAlert = value; OnPropertyChanged();
			}
		}

		private string _gamecheckAlertTitle;
		public string GamecheckAlertTitle
		{
			get => _gamecheckAlertTitle;
			set
			{
				if (string.Equals(_gamecheckAlertTitle, value))
					return;
				_gamecheckAlertTitle = value;
				OnPropertyChanged();
			}
		}

		private string _gamecheckAlertText;
		public string GamecheckAlertText
		{
			get => _gamecheckAlertText;
			set
			{
				if(string.Equals(_gamecheckAlertText, value))
					return;
				_gamecheckAlertText = value;
				OnPropertyChanged();
			}
		}

		private string _gamecheckAlertButtonTitle;
		public string GamecheckAlertButtonTitle
		{
			get => _gamecheckAlertButtonTitle;
			set
			{
				if(string.Equals(_gamecheckAlertButtonTitle, value))
					return;
				_gamecheckAlertButtonTitle = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// County ids that trigger CWD handling, read by IsCwdCountyAsync. Seeded from
		/// AppConfig.CWDCountyCheck in the constructor and replaced by the GetCWDCounties service
		/// result in DoNavigatedTo.
		/// </summary>
		private List<int> _cwdCounties;
		public List<int> CwdCounties
		{
			get => _cwdCounties;
			set
			{
				if (Equals(_cwdCounties, value))
					return;
				_cwdCounties = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Set only by the PhotoSelected message handler in the constructor, which also writes the
		/// same string into the Photo question's answer.
		/// </summary>
		private string _photoStream;
		public string PhotoStream
		{
			get => _photoStream;
			private set
			{
				if (string.Equals(_photoStream, value))
					return;
				_photoStream = value;
				OnPropertyChanged();
			}
		}

        #endregion

		/// <summary>
		/// Resolves county ids against AppConfig.Counties in the order given, dropping ids with no
		/// match and adding a county twice when its id repeats. For example, ids 5, 99 and 2 with
		/// counties 2 and 5 configured give county 5 then county 2.
		/// </summary>
		public List<County> FilterSpeciesCounties(List<int> countyId)
		{
			List<County> AllowedCounties = new List<County>();
			List<County> AllCounties = AppConfig.Counties;

			foreach (int id in countyId)
			{
				County countyToAdd = AllCounties.Find(x => x.Id == id);
				if (countyToAdd != null)
				{
					AllowedCounties.Add(countyToAdd);
				}
			}

			return AllowedCounties;
		}

		/// <summary>
		/// Choosing a county drives the location part of the form: land types, CWD questions,
		/// county-dependent questions and the WMA and DMU pickers are all rebuilt here.
		/// </summary>
		private County _selectedCounty;
		public County SelectedCounty
		{
			get => _selectedCounty;
			set
			{
				// Compared by reference, so assigning the same County object does nothing, and
				// assigning null when nothing is selected stops here without resetting anything.
				if (_selectedCounty == value)
					return;
				_selectedCounty = value;
				OnPropertyChanged();


				// Clearing the land type first runs its setter, which clears the WMA and regroups
				// LandDependentQuestion; the county-specific list built below replaces that result
				// when the species has county-dependent questions.
				SelectedLandType = null;
				ShowLandTypeDropdown = false;

				// LandTypes goes back to the full list and is narrowed by the species'
				// AllowedLandTypes before any county filter below is applied.
				LandTypes = AppConfig.LandTypes;

				if (SelectedSpecies != null && SelectedSpecies.AllowedLandTypes != null)
					LandTypes = AppConfig.LandTypes.Where(x => _selectedSpecies.AllowedLandTypes.Contains(x.Id)).ToList();

				SelectedWMA = null;
				ShowWMADropdown = false;

				if (_selectedCounty != null)
				{
					if (AppConfig.CWDCountyCheck != null)
					{
						// CWD questions show only when the county is in CwdCounties and the
						// species name is exactly Deer; without a CWDCountyCheck section they stay
						// hidden.
						ShowCWDQuestions = IsCwdCountyAsync(_selectedCounty) && _selectedSpecies.Name == "Deer";
					}
					else
					{
						ShowCWDQuestions = false;
					}
					if (ShowCWDQuestions)
					{
						// WrapQuestions clears each answer, so any CWD answers already given are
						// lost whenever the county changes.
						ListOfCWDQuestions = WrapQuestions(AppConfig.CWDQuestions);
					}
					else
					{
						ListOfCWDQuestions = null;
					}
					// Keeps only the species' county-dependent questions whose
					// ExtraQuestionCounties include this county. ShowLandDependentQuestion is
					// turned on by the first match and is not turned off here when none match.
					if (_selectedSpecies.CountyDependentQuestions != null)
					{
						var Questions = _selectedSpecies.CountyDependentQuestions;
						List<Question> ExtraQuestions = new List<Question>();

						foreach (Question q in Questions)
						{
							if (q.ExtraQuestionCounties != null && q.ExtraQuestionCounties.Contains(_selectedCounty.Id))
							{
								ShowLandDependentQuestion = true;
								ExtraQuestions.Add(q);
							}
						}

						LandDependentQuestion = WrapQuestions(ExtraQuestions);
					}
					// land, wma, dmu logic
					if (AppConfig.WildlifeManagementAreas != null && AppConfig.WildlifeManagementAreas.Count > 0)
					{
						// With WMAs configured, the land type picker is handled in one of three
						// ways. If this county has WMAs, the picker follows the species'
						// HarvestLandTypeRequired flag. Otherwise, with more than one non-public
						// land type, the list shrinks to those and the picker shows. Otherwise the
						// single non-public type, or null when there is none, is chosen without a
						// picker.
						FilterWMAs(_selectedCounty);
						if (FilteredWMAs?.Count > 0)
						{
							ShowLandTypeDropdown = _selectedSpecies.HarvestLandTypeRequired;
						}
						else if (AppConfig.LandTypes.Where(x => !x.Public).Count() > 1)
						{
							LandTypes = LandTypes.Where(x => !x.Public).ToList();
							ShowLandTypeDropdown = true;
						}
						else
						{
							SelectedLandType = AppConfig.LandTypes.FirstOrDefault(x => !x.Public);
						}

						// A county with DefaultLandTypes overrides the choice above: when the
						// species requires a land type, the list is cut to the county's defaults
						// and the first is preselected. LandTypes[0] needs at least one default id
						// to be in the current list.
						if (_selectedCounty.DefaultLandTypes != null)
						{
							ShowLandTypeDropdown = _selectedSpecies.HarvestLandTypeRequired;

							if (ShowLandTypeDropdown)
							{
								LandTypes = LandTypes.Where(x => _selectedCounty.DefaultLandTypes.Contains(x.Id)).ToList();

								SelectedLandType = LandTypes[0];
							}
						}
					}
					// The DMU picker is turned on when FilterDMU finds DMUs for the county.
					if (AppConfig.DeerManagementUnits != null && AppConfig.DeerManagementUnits.Count > 0)
					{
						FilterDMU(_selectedCounty);
						if (FilteredDMUs?.Count > 0)
						{
							ShowDMUDropdown = true;
						}

					}
					else if (AppConfig.WildlifeManagementAreas == null)
					{
						// With neither DMUs nor a WMA list configured, the land type picker simply
						// follows the species' HarvestLandTypeRequired flag.
						ShowLandTypeDropdown = _selectedSpecies.HarvestLandTypeRequired;
					}
				}
			}
		}

		/// <summary>
		/// Whether the harvest date picker accepts input; set true only when RestrictHarvestDate is
		/// on and the species has a positive HarvestDateMaxRange.
		/// </summary>
		private bool _dateEntryEnabled;
		public bool DateEntryEnabled
		{
			get => _dateEntryEnabled;
			set
			{
				if (_dateEntryEnabled == value) return;
				_dateEntryEnabled = value; OnPropertyChanged();
			}
		}

		/// <summary>
		/// Turned on in DoNavigatedTo when RestrictHarvestDate is off and licenses exist; turned
		/// off when RestrictHarvestDate is on or a full-page message covers the page.
		/// </summary>
		private bool _customDateEntryEnabled;
		public bool CustomDateEntryEnabled
		{
			get => _customDateEntryEnabled;
			set
			{
				if (_customDateEntryEnabled == value) return;
				_customDateEntryEnabled = value; OnPropertyChanged();
			}
		}

		/// <summary>
		/// Picking a land type clears the WMA and rebuilds LandDependentQuestion from the species'
		/// county-dependent questions.
		/// </summary>
		private LandType _selectedLandType;
		public LandType SelectedLandType
		{
			get => _selectedLandType;
			set
			{
				if (Equals(_selectedLandType, value))
					return;
				_selectedLandType = value;
				OnPropertyChanged();

				// Runs the WMA setter with null, which trims LandDependentQuestion to questions
				// not tied to a WMA before the list is rebuilt below.
				SelectedWMA = null;

				if (_selectedSpecies?.CountyDependentQuestions != null)
				{
					ShowLandDependentQuestion = true;
					var Questions = _selectedSpecies.CountyDependentQuestions;
					List<Question> ExtraQuestions = new List<Question>();

					// A question with ExtraQuestionLandTypes but no WMA list is kept only when it
					// names the chosen land type, a question with neither list is always kept, and
					// any question with a WMA list waits for SelectedWMA. Kept county-bound
					// questions are still hidden by WrapQuestions when the chosen county is not in
					// their list, for example a question for county 7 added while county 3 is
					// selected.
					foreach (Question q in Questions)
					{
						if (q.ExtraQuestionLandTypes != null && q.ExtraQuestionWMAs == null)
						{
							if (_selectedLandType != null && q.ExtraQuestionLandTypes.Contains(_selectedLandType.Id))
							{
								ExtraQuestions.Add(q);
							}
						}
						else if (q.ExtraQuestionWMAs == null)
						{
							ExtraQuestions.Add(q);
						}
					}

					LandDependentQuestion = WrapQuestions(ExtraQuestions);
				}
				if (_selectedLandType != null)
				{
					if (value == null)
					{
						ShowWMADropdown = false;
					}
					else
					{
						// The WMA picker appears only for a public land type, with a county chosen
						// whose FilteredWMAs is not empty.
						ShowWMADropdown = _selectedCounty != null && FilteredWMAs?.Count > 0 && value.Public;

					}
				}
			}
		}

		private bool _showLandTypeDropdown;
		public bool ShowLandTypeDropdown
		{
			get => _showLandTypeDropdown;
			set
			{
				if (_showLandTypeDropdown == value) return;
				_showLandTypeDropdown = value; OnPropertyChanged();
			}
		}

		private bool _showCWDQuestions;
		public bool ShowCWDQuestions
		{
			get => _showCWDQuestions;
			set
			{
				if (_showCWDQuestions == value) return;
				_showCWDQuestions = value; OnPropertyChanged();
			}
		}

		private bool _showLandDependentQuestion;
		public bool ShowLandDependentQuestion
		{
			get => _showLandDependentQuestion;
			set
			{
				if (_showLandDependentQuestion == value) return;
				_showLandDependentQuestion = value; OnPropertyChanged();
			}
		}

		private bool _showWMADropdown;
		public bool ShowWMADropdown
		{
			get => _showWMADropdown;
			set
			{
				if (_showWMADropdown == value) return;
				_showWMADropdown = value; OnPropertyChanged();
			}
		}

		private bool _showDMUDropdown;
		public bool ShowDMUDropdown
		{
			get => _showDMUDropdown;
			set
			{
				if (_showDMUDropdown == value) return;
				_showDMUDropdown = value; OnPropertyChanged();
			}
		}
		private string _uploadPhotoString;
		public string UploadPhotoString
		{
			get => _uploadPhotoString;
			set
			{
				if (string.Equals(_uploadPhotoString, value))
					return;
				_uploadPhotoString = value;
				OnPropertyChanged();
			}
		}

		private ObservableCollection<WMA> _filteredWMAs;
		public ObservableCollection<WMA> FilteredWMAs
		{
			get => _filteredWMAs;
			set
			{
				if (Equals(_filteredWMAs, value))
					return;
				_filteredWMAs = value;
				OnPropertyChanged();
			}
		}

		private ObservableCollection<DMU> _filteredDMUs;
		public ObservableCollection<DMU> FilteredDMUs
		{
			get => _filteredDMUs;
			set
			{
				if (Equals(_filteredDMUs, value))
					return;
				_filteredDMUs = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Choosing a WMA keeps the non-WMA questions already in LandDependentQuestion and appends
		/// the species questions bound to this WMA; clearing it keeps only the non-WMA ones.
		/// Example: with questions A (no WMA) and B (WMA 4) shown, choosing WMA 9 where species
		/// question C names 9 leaves A and C.
		/// </summary>
		private WMA _selectedWMA;
		public WMA SelectedWMA
		{
			get => _selectedWMA;
			set
			{
				if (Equals(_selectedWMA, value))
					return;
				_selectedWMA = value;
				OnPropertyChanged();

				ObservableCollection<QuestionHelper> NonWMAQuestions;
				NonWMAQuestions = GetNonWMAQuestions();

				if (_selectedWMA != null)
				{
					if (_selectedSpecies != null && _selectedSpecies.CountyDependentQuestions != null)
					{
						ShowLandDependentQuestion = true;
						var Questions = _selectedSpecies.CountyDependentQuestions;
						List<Question> ExtraQuestions = new List<Question>();

						foreach (Question q in Questions)
						{
							if (_selectedWMA != null && q.ExtraQuestionWMAs != null && q.ExtraQuestionWMAs.Contains(_selectedWMA.WMAID))
							{
								ExtraQuestions.Add(q);
							}
						}
						// TotalQuestions is the fresh collection returned by GetNonWMAQuestions,
						// so adding to it does not touch the collection bound to the view until
						// the assignment below.
						ObservableCollection<QuestionHelper> TotalQuestions = NonWMAQuestions;
						foreach(QuestionHelper qh in WrapQuestions(ExtraQuestions))
						{
							TotalQuestions.Add(qh);
						}

						// The WMA-bound helpers come from WrapQuestions, so their answers start
						// cleared.
						LandDependentQuestion = TotalQuestions;
					}
				}
				else
				{
					LandDependentQuestion = NonWMAQuestions;
				}
			}
		}

		/// <summary>
		/// Returns a new collection holding the same QuestionHelper objects from
		/// LandDependentQuestion whose question has no ExtraQuestionWMAs list; the collection is
		/// empty when LandDependentQuestion is null.
		/// </summary>
		public ObservableCollection<QuestionHelper> GetNonWMAQuestions()
		{
			ObservableCollection<QuestionHelper> NonWMAQuestions = new ObservableCollection<QuestionHelper>();

			if(LandDependentQuestion != null)
			{
				foreach(QuestionHelper q in LandDependentQuestion)
				{
					if(q.Question.ExtraQuestionWMAs == null)
					{
						NonWMAQuestions.Add(q);
					}
				}
			}

			return NonWMAQuestions;
		}

		private DMU _selectedDMU;
		public DMU SelectedDMU
		{
			get => _selectedDMU;
			set
			{
				if (Equals(_selectedDMU, value))
					return;
				_selectedDMU = value;
				OnPropertyChanged();
			}
		}

        private StoredLicense _selectedLicenseValue;

		/// <summary>
		/// Backing property for SelectedLicense that raises change notices for both names.
		/// </summary>
		private StoredLicense _selectedLicense
		{
			get => _selectedLicenseValue;
			set
			{
				if (Equals(_selectedLicenseValue, value)) return;
				_selectedLicenseValue = value;
				OnPropertyChanged(nameof(SelectedLicense));
				OnPropertyChanged(nameof(_selectedLicense));
			}
		}

		public StoredLicense SelectedLicense
		{
			get => _selectedLicense;
			set
			{
				// Any license change clears HasDuplicateTags, so the duplicate-tag state from an
				// earlier lookup is dropped.
				if (Equals(SelectedLicense, value)) return;
				HasDuplicateTags = false;
				_selectedLicense = value;
				OnPropertyChanged();
			}
		}

		private string _gpsCoordinatesString;
		public string GPSCoordinatesString
		{
			get => _gpsCoordinatesString;
			set
			{
				if (string.Equals(_gpsCoordinatesString, value))
					return;
				_gpsCoordinatesString = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Locations fetched by GetSampleDropOffLocationsAsync and copied into the
		/// CwdSampleDropLocation question's options by UpdateSampleQuestionOptions.
		/// </summary>
		private List<DropdownOptiontmp> _sampleDropDownLocations;
		public List<DropdownOptiontmp> SampleDropDownLocations
		{
			get => _sampleDropDownLocations;
			set
			{
				if (Equals(_sampleDropDownLocations, value))
					return;
				_sampleDropDownLocations = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Whether the time-of-day input shows. It starts as Config.GetTime and follows the
		/// species' TimeQuestion when GetTime is on; SaveGameCheck drops the time when it is false.
		/// </summary>
		private bool _showTime;
		public bool ShowTime
		{
			get => _showTime;
			set
			{
				if (_showTime == value) return;
				_showTime = value; OnPropertyChanged();
			}
		}

		/// <summary>
		/// Starts at the time of day the view model was built; SaveGameCheck adds it to
		/// HarvestDate, or sets it to zero when ShowTime is false.
		/// </summary>
		TimeSpan _harvestTime = DateTime.Now.TimeOfDay;
		public TimeSpan HarvestTime
		{
			set
			{
				if (this._harvestTime != value){
					this._harvestTime = value;
					OnPropertyChanged();
				}
			}
			get
			{
				return this._harvestTime;
			}
		}

		/// <summary>
		/// Choosing a species resets the county and land type, rebuilds the county list, question
		/// list and harvest date window, and sets the titles and land types that depend on it.
		/// </summary>
		private Species _selectedSpecies;
        public Species SelectedSpecies
		{
			get => _selectedSpecies;
			set
			{
				if (_selectedSpecies == value)
					return;
				_selectedSpecies = value;
				OnPropertyChanged();

				if (SelectedCounty != null)
				{
					// Uses the county still selected at this point, before the county is cleared
					// further down.
					ShowCWDQuestions = IsCwdCountyAsync(SelectedCounty) && _selectedSpecies?.Name == "Deer";
				}

				if(_selectedSpecies?.AllowedCounties != null)
				{
					CountyList = FilterSpeciesCounties(_selectedSpecies.AllowedCounties);
				}
				else
				{
					CountyList = AppConfig.Counties;
				}

				// When GetTime is off, ShowTime keeps the value set in the constructor.
				if (Config.GetTime && _selectedSpecies != null)
				{
					ShowTime = _selectedSpecies.TimeQuestion;
				}

				if (_selectedSpecies?.AllowedCounties != null)
				{
					CountyList = FilterSpeciesCounties(_selectedSpecies.AllowedCounties);
				}
				else
				{
					CountyList = AppConfig.Counties;
				}

				// Update county dropdown title based on species's CountyTitleOverride
				if (!string.IsNullOrWhiteSpace(_selectedSpecies?.CountyTitleOverride))
				{
					CountyDropdownTitle = _selectedSpecies.CountyTitleOverride;
				}
				else
				{
					CountyDropdownTitle = Config.CountyDropdownTitle;
				}

				// Any earlier county choice is dropped. The county setter with null also restores
				// LandTypes and clears the WMA, and the land type is cleared and its picker hidden
				// until a new county is picked.
				SelectedCounty = null;
				SelectedLandType = null;
				ShowLandTypeDropdown = false;

				if (value?.Questions != null)
				{
					// WrapQuestions clears every answer on the species' questions, so switching
					// species and back starts the form empty.
					ListOfQuestions = WrapQuestions(value.Questions);
					PageBackgroundImage = value.BackgroundImage;
					ShowHarvestCounty = value.HarvestCountyRequired;

					// Sets the date window for the species. With HarvestDateMaxRange 3 at 14:00
					// today, the minimum is 14:00 two days ago, the maximum is now and the picker
					// is enabled. A range of zero or less pins the date to now with the picker
					// disabled.
					if (Config.RestrictHarvestDate)
					{
						CustomDateEntryEnabled = false;

						if (value.HarvestDateMaxRange > 0)
						{
							HarvestDate = DateTime.Now;
							HarvestMinDate = HarvestDate.AddDays(-(value.HarvestDateMaxRange - 1));
							HarvestMaxDate = HarvestDate;
							DateEntryEnabled = true;
						}
						else
						{
							HarvestDate = DateTime.Now;
							HarvestMinDate = DateTime.MinValue;
							HarvestMaxDate = HarvestDate;
							DateEntryEnabled = false;
                        }
					}

					// Rebuilt after the county reset above, so the species' AllowedLandTypes take
					// effect even before a county is chosen.
					if (_selectedSpecies.AllowedLandTypes != null)
					{
						LandTypes = AppConfig.LandTypes.Where(x => _selectedSpecies.AllowedLandTypes.Contains(x.Id)).ToList();
					}
					else
					{
						LandTypes = AppConfig.LandTypes;
					}
				}
				else
				{
					// With no species, or one without questions, the question list and background
					// are cleared while the date window keeps its values.
					ListOfQuestions = null;
					PageBackgroundImage = null;
				}
			}
		}

		/// <summary>
		/// Returns the zero-based position in ListOfQuestions of the first question whose DtoName
		/// equals x, or -1 when there is none; for DtoNames A, B and C with x equal to C it returns
		/// 2.
		/// </summary>
		public int FindCWDSampleQuestion(string x)
		{
			int result = 0;
			foreach (QuestionHelper qh in ListOfQuestions)
			{
				if (qh.Question.DtoName == x)
				{
					return result;
				}
				result = result + 1;
			}
			return -1;
		}

		private ObservableCollection<QuestionHelper> _listOfQuestions;
		public ObservableCollection<QuestionHelper> ListOfQuestions
		{
			get => _listOfQuestions;
			set
			{
				if (Equals(_listOfQuestions, value))
					return;
				_listOfQuestions = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Built by the county setter when ShowCWDQuestions is on and null otherwise; DoNavigatedTo
		/// rebuilds it with RefreshQuestions after a map answer. Its visible questions are saved
		/// and validated after the species questions.
		/// </summary>
		private ObservableCollection<QuestionHelper> _listOfCWDQuestions;
		public ObservableCollection<QuestionHelper> ListOfCWDQuestions
		{
			get => _listOfCWDQuestions;
			set
			{
				if (Equals(_listOfCWDQuestions, value))
					return;
				_listOfCWDQuestions = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Extra questions chosen by county, land type and WMA, rebuilt by those three setters. Its
		/// visible questions are appended to the record after the CWD ones.
		/// </summary>
		private ObservableCollection<QuestionHelper> _landDependentQuestion;
		public ObservableCollection<QuestionHelper> LandDependentQuestion
		{
			get => _landDependentQuestion;
			set
			{
				if (Equals(_landDependentQuestion, value))
					return;
				_landDependentQuestion = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Licenses stored on the device; the constructor starts it as an empty collection, so
		/// DoNavigatedTo's count check has a list even when loading fails.
		/// </summary>
		private ObservableCollection<StoredLicense> _existingLicenses;
		public ObservableCollection<StoredLicense> ExistingLicenses
		{
			get => _existingLicenses;
			set
			{
				if (Equals(_existingLicenses, value))
					return;
				_existingLicenses = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _saveCommand;
		public DelegateCommand SaveCommand
		{
			get => _saveCommand;
			private set
			{
				if (Equals(_saveCommand, value))
					return;
				_saveCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _resultsCommand;
		public DelegateCommand ResultsCommand
		{
			get => _resultsCommand;
			private set
			{
				if (Equals(_resultsCommand, value))
					return;
				_resultsCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _historyCommand;
		public DelegateCommand HistoryCommand
		{
			get => _historyCommand;
			private set
			{
				if (Equals(_historyCommand, value))
					return;
				_historyCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _lookupTagCommand;
		public DelegateCommand LookupTagCommand
		{
			get => _lookupTagCommand;
			private set
			{
				if (Equals(_lookupTagCommand, value))
					return;
				_lookupTagCommand = value;
				OnPropertyChanged();
			}
		}

		private DelegateCommand _gamecheckAlertButton;
		public DelegateCommand GamecheckAlertButton
		{
			get => _gamecheckAlertButton;
			private set
			{
				if (Equals(_gamecheckAlertButton, value))
					return;
				_gamecheckAlertButton = value;
				OnPropertyChanged();
			}
		}

	    /// <summary>
	    /// Public field that closes the full-page message and goes back.
	    /// </summary>
	    public DelegateCommand NoConnectivityCommand;
		#region Private Properties

		private readonly INavigationService _navigationService;
		private readonly IPageDialogService _dialogService;
		private readonly Logging.Interfaces.ILogService _logService;
		private readonly IGameCheckService _gameCheckService;
		private readonly ILicenseService _licenseService;
		private readonly IIPService _ipService;
		private ILocationService _locationService;
		#endregion

		/// <summary>
		/// Reads all configuration synchronously and sets up commands and initial flags; Config
		/// must be assigned before the lines that follow, which all read from it.
		/// </summary>
		public BriveLiomeCheckPageViewModel(IGameCheckService gameCheckService, ILicenseService licenseService,
                                                IConfigService configService, Logging.Interfaces.ILogService logService,
                                                INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator,
												IIPService iPService) : base(configService, eventAggregator)
		{
			_gameCheckService = gameCheckService;
			_licenseService = licenseService;
			_navigationService = navigationService;

			_dialogService = dialogService;
			_logService = logService;
			_ipService = iPService;

			
			AppConfig = configService.GetLocalConfiguration();
			Config = AppConfig.GameCheckData;
			// The harvest time input follows the page-wide GetTime flag until a species is chosen.
			ShowTime = Config.GetTime;
			
			ShowRequiredAsterisk = Config.ShowRequiredAsterisk;
			PageTitle = Config.Title;

			CountyDropdownTitle = Config.CountyDropdownTitle;
			ShowGameCheckAlert = Config.ShowGameCheckAlert;
			ShowHarvestDate = Config.HarvestDateRequired;

			GamecheckAlertTitle = Config.GamecheckAlertTitle;
			GamecheckAlertText = Config.GamecheckAlertText;
			GamecheckAlertButtonTitle = Config.GamecheckAlertButtonTitle;

			GamecheckAlertButton = new DelegateCommand(GamecheckAlertButtonNavigation);

			LandTypes = AppConfig.LandTypes;

			SaveCommand = new DelegateCommand(OnSaveCommand);
			ResultsCommand = new DelegateCommand(OnResultsCommand);
			HistoryCommand = new DelegateCommand(OnHistoryCommand);
			LookupTagCommand = new DelegateCommand(OnLookupCommand);
			// Only Enabled species reach the picker; tag handling and DoNavigatedTo search
			// Config.Species instead.
			Species = Config.Species.Where(x => x.Enabled).ToList();

			HarvestDate = DateTime.Now;

			ShowTopButtonSection = Config.ShowHistoryButton || Config.ShowResultsButton;

		    // With RestrictHarvestDate on, the date picker is pinned to now and disabled until a
		    // species sets its own window.
		    if (Config.RestrictHarvestDate)
		    {
		        HarvestMinDate = HarvestDate;
		        HarvestMaxDate = HarvestDate;
		        DateEntryEnabled = false;
		        CustomDateEntryEnabled = false;
		    }

			if (AppConfig.CWDCountyCheck?.CWDCounties != null)
			{
				// Seed list from the configuration, replaced by the service result in
				// DoNavigatedTo when no GPS parameter is passed.
				CwdCounties = AppConfig.CWDCountyCheck.CWDCounties.Select(x => x.Id).ToList();
			}

			ExistingLicenses = new ObservableCollection<StoredLicense>();
            _logService.Track(LOG_SOURCE, "Offline GameCheck Page");
			ClearAnswers();

			// The QuestionPhoto control sends the picked photo as a string, which becomes
			// PhotoStream and the answer of the first Photo question in ListOfQuestions. A null
			// argument or a null question list leaves everything unchanged.
			MessagingCenter.Subscribe<QuestionPhoto, string>(this, "PhotoSelected", (sender, arg) => {
				if (arg != null)
				{
					if (ListOfQuestions != null)
					{
						PhotoStream = arg;
						ListOfQuestions.FirstOrDefault(x => x.Question.Type == QuestionType.Photo).Question.Answer = arg;
						UploadPhotoString = "Photo Successfully Uploaded";
					}
				}
			});
			NoConnectivityCommand = new DelegateCommand(() => {
				ShowingFullPageMessage = false;
				_navigationService.GoBackAsync();
			});
		}

		/// <summary>
		/// Started without being awaited from DoNavigatedTo, so CurrentPosition is set some time
		/// after navigation continues. Without location permission the position is the default
		/// Position, latitude 0 and longitude 0.
		/// </summary>
		public async void GetTheInitialLocation()
		{
			//get the location
			if (await GetLocationPermissionHarvest())
			{
				await locationModel.GetLocation();
				CurrentPosition = locationModel.Location;
			}
			else
			{
				CurrentPosition = new Position();
			}
		}

		#region Lookup
		private void OnLookupCommand()
		{
			LookupHarvestTag();
		}

		/// <summary>
		/// Looks up the typed tag number for the selected license holder, first resetting the
		/// species, the license lock and the county display, so a failed lookup leaves the form
		/// unlocked. Convert.ToInt32 needs LookupTagNumber to hold a number, and SelectedLicense
		/// must be set.
		/// </summary>
		private async void LookupHarvestTag()
		{
			HasDuplicateTags = false;
			ShowSpeciesDropdown = false;
			RestrictLicenseHolder = false;
			ShowHarvestCounty = false;
			RestrictSpecies = false;
			SelectedSpecies = null;
			HarvestTag = null;

			HarvestTags = _licenseService.LookupHarvestTagByNumber(SelectedLicense.customerId, Convert.ToInt32(LookupTagNumber));
			// A single match is accepted only when it is neither Expired nor outside its date
			// window.
			if (HarvestTags != null && HarvestTags.Count == 1)
			{
				if (!HarvestTags.FirstOrDefault().Expired && HarvestTags.FirstOrDefault().InsideDateWindow)
				{
					HarvestTag = HarvestTags.FirstOrDefault();
				}
				else
				{
					await _dialogService.DisplayAlertAsync("Out of Season", "The tag number you entered is out of season\n" + LookupTagNumber, "OK");
				}
			}
			else if (HarvestTags != null && HarvestTags.Count > 1)
			{
				// With several matches only InsideDateWindow is checked. If the in-window tags
				// span more than one LicenseTypeId, the user picks from them through HarvestTags
				// and HasDuplicateTags; otherwise the first is taken. For example, in-window
				// license types 3 and 3 take the first tag, while 3 and 5 show both.
				List<StoredHarvestTag> filteredList = HarvestTags.Where(x => x.InsideDateWindow).ToList();

				if (filteredList.Count() == 0)
				{
					await _dialogService.DisplayAlertAsync("Out of Season", "The tag number you entered is out of season\n" + LookupTagNumber, "OK");
				}
				else
				{
					if (HarvestTags.Where(x => x.InsideDateWindow).GroupBy(x => x.LicenseTypeId).ToList().Count() > 1)
					{
						HarvestTags = filteredList;
						HasDuplicateTags = true;
					}
					else
					{
						HarvestTag = filteredList.FirstOrDefault();
					}
				}

			}
			else
			{
				// Reached for a null result or an empty list.
				await _dialogService.DisplayAlertAsync("No Tag Found", "No harvest tag found with the number\n" + LookupTagNumber, "OK");
			}
		}
		#endregion

		public override void OnNavigatedFrom(NavigationParameters parameters)
		{
			// The field is cleared before the property, so each setter sees no change and returns
			// at once: none of the cascades run and no change notices are raised. SelectedWMA is
			// the exception and goes through its setter normally.
			SelectedSpecies = _selectedSpecies = null;
			SelectedLandType = _selectedLandType = null;
			SelectedCounty = _selectedCounty = null;
			SelectedWMA = null;

			base.OnNavigatedFrom(parameters);
		}

        /// <summary>
        /// Sends a HEAD request and returns true only for status 200. HttpWebRequest throws for
        /// error statuses and network failures, and every exception maps to false.
        /// </summary>
        private async Task<bool> RemoteFileExistsAsync(string url)
        {
            try
            {
                //Creating the HttpWebRequest
                System.Net.HttpWebRequest request = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                //Setting the Request method HEAD, you can also use GET too.
                request.Method = "HEAD";
                //Getting the Web Response.
                System.Net.WebResponse response = await request.GetResponseAsync();
                //Returns TRUE if the Status code == 200
                return (((System.Net.HttpWebResponse)response).StatusCode == System.Net.HttpStatusCode.OK);
            }


            catch
            {
                //Any exception will returns false.
                return false;
            }
        }
		
		/// <summary>
		/// The reachability check is queued on the main thread and not awaited, so
		/// base.OnNavigatedTo and DoNavigatedTo run while it is still pending.
		/// </summary>
		public override async void OnNavigatedTo(NavigationParameters parameters)
		{
            Device.BeginInvokeOnMainThread(async () => {
                string url = _configService.Config.GetUrl("FORMSBASEURL");
                // TestUnreachableHarvestURL forces the unreachable path without making a request.
                // The maintenance message appears only when the device is online but the URL did
                // not answer, so offline use is not blocked.
                bool reachable = !_configService.Config.TestUnreachableHarvestURL && await RemoteFileExistsAsync(url);

                if (!reachable && CrossConnectivity.Current.IsConnected)
                {
                    FullPageMessageTitle = "Maintenance Window";
                    FullPageMessageText = "Sorry, harvest reporting is unavailable. Please try again later.";
                    FullPageMessageButtonText = "OK";
                    FullPageMessageButtonCommand = new DelegateCommand(() => {
                        ShowingFullPageMessage = false;
                        _navigationService.GoBackAsync();
                    });

                    ShowingFullPageMessage = true;
                }
            });

            base.OnNavigatedTo(parameters);

            await DoNavigatedTo(parameters);
		}

		/// <summary>
		/// Loads what the page needs on arrival, then takes one of two paths: a full-page message
		/// when no licenses exist, or default selections and harvest-tag handling when they do.
		/// </summary>
		private async Task DoNavigatedTo(NavigationParameters parameters)
		{
            try 
	        {
                // A fresh LocationModel is created before GetTheInitialLocation reads it;
                // SaveGameCheck later uses its Location.
                locationModel = new LocationModel();
                GetTheInitialLocation();

		        // Licenses load only when none is selected, so returning to the page with a
		        // license chosen keeps the earlier list.
		        if (SelectedLicense == null)
		        {
			        var result = await _licenseService.GetExistingLicenses();

					if (result != null)
			        {
				        ExistingLicenses = new ObservableCollection<StoredLicense>(result);
			        }
		        }

		        if (parameters.ContainsKey("GPSCoordinates"))
		        {
                    _logService.Track(LOG_SOURCE, "Received GPS Coordinates");
			        GPSCoordinates = (Position)parameters["GPSCoordinates"];
			        // Each part is rounded to three places and formatted in the invariant culture,
			        // e.g. 38.12345 and -84.98765 become "38.123,-84.98765" → "38.123,-84.988".
			        GPSCoordinatesString = Math.Round(GPSCoordinates.Latitude, 3).ToString(CultureInfo.InvariantCulture) + "," + Math.Round(GPSCoordinates.Longitude, 3).ToString(CultureInfo.InvariantCulture);
                    
			        // The map answer goes into the DeerMapQuestion, then the list is rebuilt from
			        // AppConfig.CWDQuestions. The answer survives because the helpers share those
			        // Question objects and RefreshQuestions keeps answers, but every CWD question
			        // comes back visible.
			        int index = ListOfCWDQuestions.IndexOf(ListOfCWDQuestions.Where(X => X.Question.DtoName == "DeerMapQuestion").FirstOrDefault());
			        ListOfCWDQuestions[index].Question.Answer = GPSCoordinatesString;
			        ListOfCWDQuestions = RefreshQuestions(AppConfig.CWDQuestions);
		        }
		        else
		        {
			        //get cwd county list
			        var result = await _gameCheckService.GetCWDCounties();

			        // A null result keeps the current list. A result with null Counties sets
			        // CwdCounties to null, which makes IsCwdCountyAsync return false for every
			        // county.
			        if (result != null)
			        {
				        CwdCounties = result.Counties?.ToList();
			        }
		        }
	        }

	        catch (Exception ex)
	        {
		        // Any failure in the block above is only written to debug output; the license
		        // check and defaults below still run.
		        Debug.WriteLine($"Connection Error {ex}");
	        }

            // With no stored licenses the page is covered by a message. Its button goes back when
            // NoLicensesRedirect is GOBACK in any letter case; otherwise it opens the first
            // dashboard entry's link through an absolute path that resets the navigation stack.
            if (ExistingLicenses.Count < 1)
            {
                Device.BeginInvokeOnMainThread(() => {
                    if (!Config.RestrictHarvestDate)
                    {
                        CustomDateEntryEnabled = false;
                    }
                    FullPageMessageTitle = Config.NoLicenseMessageTitle;
                    FullPageMessageText = Config.NoLicensesMessage;
                    FullPageMessageButtonText = "OK";
                    FullPageMessageButtonCommand = new DelegateCommand(() => {
                        ShowingFullPageMessage = false;
                        NavigationParameters p = new NavigationParameters();
                        p.Add("from", "Home");
                        if (Config.NoLicensesRedirect.ToUpper() == "GOBACK")
                            _navigationService.GoBackAsync();
                        else
                            _navigationService.NavigateAsync("/MainMasterDetail/MainNavigationPage/SyteTraHomePage/" + AppConfig.DashboardData[0].Link, p);
                    });

                    ShowingFullPageMessage = true;
                });
            }
            else
            {
				// The available-forms check runs only online and only when a
				// NoAvailableFormMessage is configured; blank customer ids are skipped and the
				// rest are sent as integers.
				if(Config.NoAvailableFormMessage!= null && CrossConnectivity.Current.IsConnected)
				{
					List<int> customerIDs = new List<int>();
					foreach (StoredLicense sl in ExistingLicenses)
					{
						if (sl.customerId != null && !sl.customerId.Equals(""))
						{
							customerIDs.Add(Convert.ToInt32(sl.customerId));
						}
					}

					bool formCheckPassed = await _gameCheckService.CheckAvailableForms(customerIDs);

					// A failed check covers the page with a message whose button goes back.
					if (!formCheckPassed)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							if (!Config.RestrictHarvestDate)
							{
								CustomDateEntryEnabled = false;
							}
							FullPageMessageTitle = Config.NoAvailableFormHeader;
							FullPageMessageText = Config.NoAvailableFormMessage;
							FullPageMessageButtonText = "OK";
							FullPageMessageButtonCommand = new DelegateCommand(() =>
							{
								ShowingFullPageMessage = false;
								_navigationService.GoBackAsync();
							});

							ShowingFullPageMessage = true;

						});
					}
				}

                // Sets default choices: the only license and the only configured species are
                // preselected. The count is taken over Config.Species, which includes species that
                // are not Enabled.
                Device.BeginInvokeOnMainThread(() => {
                    if (ExistingLicenses.Count == 1)
                    {
                        SelectedLicense = ExistingLicenses[0];
                    }
                    if (Config.Species.Count == 1)
                    {
                        SelectedSpecies = Config.Species[0];
                    }

                    if (!Config.RestrictHarvestDate)
                    {
                        CustomDateEntryEnabled = true;
                    }
                    // A harvestTag parameter selects the tag and shows its header. When no license
                    // is chosen yet, it picks the license whose customerId matches the tag, then
                    // locks the species and license holder.
                    if (parameters != null && parameters.ContainsKey("harvestTag"))
					{
						HarvestTag = (StoredHarvestTag) parameters["harvestTag"];
						ShowHarvestTagHeader = true;

						if (SelectedLicense == null)
						{
							SelectedLicense = ExistingLicenses.FirstOrDefault(x => x.customerId == HarvestTag.CustomerId);
						}

						Species species = Config.Species.FirstOrDefault(x => x.Id == HarvestTag.SpeciesId);
						if (species != null)
						{
							SelectedSpecies = species;
							RestrictSpecies = true;
						}

						RestrictLicenseHolder = true;
					}
				});
            }

			// Harvest tags are refreshed from the service behind a loading overlay when online and
			// RefreshTagsOnLoad is set.
			if (CrossConnectivity.Current.IsConnected && Config.RefreshTagsOnLoad)
			{
				UserDialogs.Instance.ShowLoading("Updating Harvest Tags...");

				await _licenseService.RefreshHarvestTags();

				UserDialogs.Instance.HideLoading();
			}

			// With tag lookup on, the species picker starts hidden; the HarvestTag setter turns it
			// on when a tag's species is found.
			ShowSpeciesDropdown = !Config.ShowTagLookup;
		}

		private async void OnSaveCommand()
		{
			await ConfirmSave();
		}

		/// <summary>
		/// Exactly one branch runs: the confirm dialog when configured, then the CWD county branch,
		/// then a plain save. With ShowConfirmDialog on, the CWD county branch is not evaluated.
		/// </summary>
		private async Task ConfirmSave()
		{
            if (Config.ShowConfirmDialog)
            {
                var result = await _dialogService.DisplayAlertAsync("Confirm", "Are you sure? You are about to Electronically Notch a Tag and this action cannot be reversed.", "Submit", "Cancel");

                if (result)
                {
                    await DoSaveCommand();
                }
            }
            else if(AppConfig.CWDCountyCheck != null && AppConfig.CWDCountyCheck.CheckRequired && SelectedSpecies != null && (SelectedSpecies.Name == "Deer" || SelectedSpecies.Name == "Elk") && IsCwdCountyAsync(_selectedCounty))
            {
				// Reached for Deer or Elk harvested in a CWD county when CheckRequired is set.
				// StopGameCheck shows the full-page CWD message and does not save; otherwise a
				// warning is shown and the save goes ahead once it is dismissed.
				if(AppConfig.CWDCountyCheck.StopGameCheck)
				{
					ShowCwdInfo();
				}
				else
					{	
						await _dialogService.DisplayAlertAsync(AppConfig.CWDCountyCheck.WarningTitle ?? "", AppConfig.CWDCountyCheck.WarningMessage ?? "", "OK");

						await DoSaveCommand();
					}
            }
			else
			{
				await DoSaveCommand();
			}
		}

		/// <summary>
		/// Refreshes locationModel's location without copying it to CurrentPosition; SaveGameCheck
		/// reads locationModel.Location when it builds the record.
		/// </summary>
		public async void GetInitialLocation()
		{
			//get the location
			await locationModel.GetLocation();
		}

		/// <summary>
		/// Builds the record from the form, sends it when online or stores it unsent when offline,
		/// then redirects according to SentGameCheckRedirect.
		/// </summary>
		private async Task SaveGameCheck()
		{
			if(_savingGameCheck){
				return;
			}else
			{
				_savingGameCheck = true;
			}

			if (!ValidateData())
			{
				_savingGameCheck = false;
				return;
			}

			// A customer id that does not parse becomes 0.
			int.TryParse(SelectedLicense.customerId, out int customerId);

            string ipAddress = null;
            if(Config.SaveIPAddress)
            {
                ipAddress = _ipService.GetIPAddress();
            }

            // When the form has no harvest date, the record uses the moment of saving.
            if (!Config.HarvestDateRequired)
			{
				HarvestDate = DateTime.Now;
			}
			DateTime time;
			// Without a time input the time of day is zero and HarvestDate is used as is, keeping
			// its own clock time when it came from DateTime.Now. With a time input the date is cut
			// to midnight first, so a picked date at 14:05 with a time of 09:30 gives 09:30 that
			// day.
			if (!ShowTime)
			{
				HarvestTime = TimeSpan.Zero;
				time = this.HarvestDate.Add(this.HarvestTime);
			}
			else
            {
                HarvestDate = HarvestDate.Date;
				time = this.HarvestDate.Add(this.HarvestTime);
			}

			// Uses the location already held by locationModel rather than fetching a new one;
			// without permission the coordinates are 0 and 0.
			if (await GetLocationPermissionHarvest())
			{
				CurrentPosition = locationModel.Location;
			}
			else
			{
				CurrentPosition = new Position();
			}

            // DateSubmitted is recorded only when OfflineCheckClickTime is set; otherwise it stays
            // null.
            DateTime? clickTime = null;
            if (AppConfig.OfflineCheckClickTime)
            {
                clickTime = DateTime.Now;
            }
			
			// Species questions go first, filtered to visible ones and copied by
			// GetVisibleQuestions; CWD and land-dependent questions are appended below.
			GameCheckData gameCheckData = new GameCheckData
			{
				CustomerId = customerId,
				HarvestDate = time,
				County = _selectedCounty,
				LandType = _selectedLandType,
				WMA = SelectedWMA,
				DMU = SelectedDMU,
				SpeciesId = _selectedSpecies.Id,
				SpeciesName = _selectedSpecies.Name,
				Questions = GetVisibleQuestions(ListOfQuestions)
			};

			// Tag fields are 0 when the check is not tied to a harvest tag.
			gameCheckData.HarvestTagId = (HarvestTag == null) ? 0 : HarvestTag.Id;
			gameCheckData.HarvestTagTypeId = (HarvestTag == null) ? 0 : HarvestTag.HarvestTagTypeId;
			gameCheckData.ConfigurationId = (HarvestTag == null) ? 0 : HarvestTag.ConfigurationId;
			gameCheckData.TagNumber = (HarvestTag == null) ? 0 : HarvestTag.TagNumber;

			gameCheckData.Latitude = (decimal)CurrentPosition.Latitude;
			gameCheckData.Longitude = (decimal)CurrentPosition.Longitude;

            gameCheckData.DateSubmitted = clickTime;
            gameCheckData.IPAddress = ipAddress;

            GameCheckData gameCheckData2 = gameCheckData;

			if(_selectedSpecies.FormId != null)
			{
				gameCheckData2.FormId = _selectedSpecies.FormId;
			}

			if (ListOfCWDQuestions != null)
			{
				gameCheckData2.Questions.AddRange(GetVisibleQuestions(ListOfCWDQuestions));
			}

			if (LandDependentQuestion != null)
			{
				if(LandDependentQuestion.Count > 0)
				{
					gameCheckData2.Questions.AddRange(GetVisibleQuestions(LandDependentQuestion));
				}
			}

			// Each save gets a new GUID id; SentDate stays at DateTime.MinValue until a send
			// succeeds.
			var record = new GameCheckRecord
			{
				Id = Guid.NewGuid().ToString(),
				Data = gameCheckData2,
				CreateDate = DateTime.Now,
				SentDate = DateTime.MinValue
			};

			if (CrossConnectivity.Current.IsConnected)
			{
				UserDialogs.Instance.ShowLoading("Sending Game Check...");

				var result = await _gameCheckService.Send(record);

				// A send counts as successful only with a non-null result, ErrorCode 0 and a
				// non-empty confirmation number.
				if (result != null && result.ErrorCode == 0 && !string.IsNullOrEmpty(result.ConfirmationNumber))
				{

					// When the server answers with a different customer id, the license service is
					// told about the merge, and the record takes the returned id before it is
					// stored.
					if (record.Data.CustomerId != result.CustomerID)
					{
						await _licenseService.UpdateMergedCustomer(record.Data.CustomerId, result.CustomerID);

						record.Data.CustomerId = result.CustomerID;
					}

					record.Sent = true;
					record.SentDate = DateTime.Now;
					record.ConfirmationNumber = result.ConfirmationNumber;
					record.TestMode = _configService.TestMode;

					// The sent record is stored locally with its confirmation number and test-mode
					// flag; when there is a tag, it is then updated with false and this record.
					await _gameCheckService.AddOrUpdate(record);

					if (HarvestTag != null)
					{
						await _licenseService.UpdateHarvestTag(HarvestTag.Id, false, record);
					}

					UserDialogs.Instance.HideLoading();

					await _dialogService.DisplayAlertAsync(
						_configService.Config.GameCheckData.GameCheckSentTitle,
						Config.GameCheckSentMessage + "\nConfirmation Number:\n" + result.ConfirmationNumber,
						"OK"
					);

					// SentGameCheckRedirect is matched in any letter case. STAY clears answers and
					// selections so another check can be entered, GOBACK and HISTORY navigate, and
					// GOHOME or any other value publishes the first tab bar entry.
					switch (Config.SentGameCheckRedirect.ToUpper())
					{
						case "STAY":
							// ClearAnswers runs before SelectedSpecies is cleared because it reads
							// the current species' questions.
							ClearAnswers();
							SelectedSpecies = null;
							SelectedWMA = null;
							SelectedCounty = null;
							SelectedLandType = null;
							break;
						case "GOHOME":
						default:
							_eventAggregator.GetEvent<TabBarButtonEvent>().Publish(AppConfig.TabBarData[0]);
							break;
						case "GOBACK":
							await _navigationService.GoBackAsync();
							break;
						case "HISTORY":
							NavigationParameters p = new NavigationParameters();
							p.Add("from", "Home");
							p.Add("goback", "Home");
							await _navigationService.NavigateAsync("BriveLiomeCheckHistoryPage",p);
							break;
					}
				}
				else
				{
					// On a failed send nothing is stored and the form keeps its answers; only the
					// server error message is shown.
					UserDialogs.Instance.HideLoading();

					await _dialogService.DisplayAlertAsync(
						   "Game Check Failed", Config.ServerErrorMessage, "OK");
				}
				result = null;
			}
			else
			{
				// Offline, the record is stored unsent and any harvest tag is updated with true
				// and no record. The user then goes to history when SentGameCheckRedirect is
				// HISTORY, otherwise to the first tab.
				await _gameCheckService.AddOrUpdate(record);

				if (HarvestTag != null)
				{
					await _licenseService.UpdateHarvestTag(HarvestTag.Id, true, null);
				}

				await _dialogService.DisplayAlertAsync(
					"No Web Connection",
					Config.NotSentMessage,
					"OK"
				);

				if (Config.SentGameCheckRedirect.ToUpper() == "HISTORY")
				{
					await _navigationService.NavigateAsync("BriveLiomeCheckHistoryPage");
				}
				else
					_eventAggregator.GetEvent<TabBarButtonEvent>().Publish(AppConfig.TabBarData[0]);
			}
			// Released after the send or store path; the validation failure path releases it
			// earlier.
			_savingGameCheck = false;
		}

		private async Task DoSaveCommand()
		{
			await SaveGameCheck();
		}

		/// <summary>
		/// The results, history and alert commands only navigate; the results and CWD pages open
		/// the shared web page by key.
		/// </summary>
		private async void OnResultsCommand()
		{
			await _navigationService.NavigateAsync("SyteTraWebPage?key=GameCheckResultsPage");
		}

		private async void OnHistoryCommand()
		{
			await _navigationService.NavigateAsync("BriveLiomeCheckHistoryPage");
		}
		private async void GamecheckAlertButtonNavigation()
		{
			await this._navigationService.NavigateAsync("SyteTraWebPage?key=GameCheckCwdPage");
		}


		#region private methods

		/// <summary>
		/// Keeps visible questions and copies them through a JSON round trip, so later changes to
		/// the form's Question objects, such as ClearAnswers, do not alter the record being sent.
		/// </summary>
		private List<Question> GetVisibleQuestions(ObservableCollection<QuestionHelper> listOfQuestions)
		{
			return JsonConvert.DeserializeObject<List<Question>>(JsonConvert.SerializeObject(listOfQuestions.Where(q => q.IsVisible).Select(item => item.Question).ToList()));
		}

		/// <summary>
		/// Checks the form in a fixed order and stops at the first failure, showing one alert and
		/// returning false. Alerts are not awaited, so the method returns before the user dismisses
		/// them.
		/// </summary>
		private bool ValidateData()
		{
			// VALIDATE SPECIES
			if (SelectedSpecies == null)
			{
				_dialogService.DisplayAlertAsync(Config.SpeciesDropdownTitle + " Required", "Please provide an answer for the question:\n\"" + Config.SpeciesDropdownTitle + "\"", "OK");
				return false;
			}
			// VALIDATE LICENSE HOLDER
			if (SelectedLicense == null)
			{
				_dialogService.DisplayAlertAsync(Config.LicenseHolderTitle + " Required", "Please provide an answer for the question:\n\"" + Config.LicenseHolderTitle + "\"", "OK");
				return false;
			}
			// VALIDATE HARVEST DATE
			if (Config.HarvestDateRequired)
			{
				if (HarvestDate == DateTime.MinValue)
				{
					_dialogService.DisplayAlertAsync(Config.HarvestDateTitle + " Required", "Please provide an answer for the question:\n\"" + Config.HarvestDateTitle + "\"", "OK");
					return false;
				}
				// For example, with a range of 3 the earliest accepted date is two days before
				// today, whatever the time of day. Independently, nothing older than six months passes.
				if (HarvestDate > DateTime.Now)
				{
					_dialogService.DisplayAlertAsync(Config.HarvestDateTitle + " In Future", "\"" + Config.HarvestDateTitle + "\" must not be in the future", "OK");
					return false;
				}

				if (SelectedSpecies.HarvestDateMaxRange > 0)
				{
					if (HarvestDate.Date < DateTime.Now.Date.AddDays(-(SelectedSpecies.HarvestDateMaxRange - 1)))
					{
						_dialogService.DisplayAlertAsync(Config.HarvestDateTitle + " Too Old", string.Format("\"{0}\" must not be more than {1} days in the past",
							Config.HarvestDateTitle, SelectedSpecies.HarvestDateMaxRange), "OK");
						return false;
					}
				}
				if (HarvestDate < DateTime.Now.AddMonths(-6))
				{
					_dialogService.DisplayAlertAsync(Config.HarvestDateTitle + " Too Old", "\"" + Config.HarvestDateTitle + "\" must not be more than 6 months in the past", "OK");
					return false;
				}
			}
			//#######################QUESTIONS CHECK#####################################

			foreach (QuestionHelper question in ListOfQuestions)
			{
				// Number answers are parsed as int, or as decimal when AllowDecimal is set. A
				// failed parse or a null answer sets Answer to 0 when CanBeEmpty allows it and
				// fails otherwise; for example, 12.5 without AllowDecimal fails.
				if (question.IsVisible)
				{
					if (question.Question.Type == QuestionType.Number)
					{
						int result = 0;
						decimal result2 = 0;
						if (question.Question.Answer == null
						|| (!question.Question.AllowDecimal && !int.TryParse(question.Question.Answer.ToString(), out result))
						|| (question.Question.AllowDecimal && !decimal.TryParse(question.Question.Answer.ToString(), out result2)))
						{
							if (question.Question.CanBeEmpty)
							{
								result = 0;
								question.Question.Answer = 0;
							}
							else
							{
								if (question.Question.CustomErrorMessage != null)
								{
									_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
								}
								else
								{
									_dialogService.DisplayAlertAsync(question.Question.Text + " Required", "Please enter a valid number for " + question.Question.Text, "OK");
								}
								return false;
							}
						}
						// With a positive DecimalPrecision, more than two digits after the point
						// fail whatever the precision value: 3.125 fails and 3.12 passes.
						if (question.Question.DecimalPrecision > 0 && question.Question.AllowDecimal)
						{
							string number = question.Question.Answer.ToString();

							if (number.Contains("."))
							{
								var stringList = number.Split('.');

								if (stringList[1].Length > 2)
								{
									_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", "Please enter two decimal points for " + question.Question.Text, "OK");
									return false;
								}
							}
						}

						// ExpectedDigits is compared with the length of the answer's text, so with
						// 5 expected, 01234 passes and 1234 fails; a value below 0 turns the check
						// off.
						if (question.Question.ExpectedDigits > -1 && question.Question.Answer.ToString().Length != question.Question.ExpectedDigits)
						{
							if (question.Question.CustomErrorMessage != null)
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
							}
							else
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", string.Format("Please enter a {0} number for {1}.", question.Question.ExpectedDigits, question.Question.Text), "OK");
							}
							return false;
						}
						// result2 is filled only when AllowDecimal is set, so a positive decimal
						// answer is range-checked as a decimal and every other answer against the
						// int result. A MinNumValue or MaxNumValue of zero or less leaves that
						// side open; with AllowDecimal and a minimum of 2, an answer of 1.5 fails.
						if (result2 > 0)
						{
							if (!((question.Question.MinNumValue > 0 && result2 < (decimal)question.Question.MinNumValue) || 
								  (question.Question.MaxNumValue > 0 && result2 > (decimal)question.Question.MaxNumValue)))
							{
								continue;
							}
							if (question.Question.CustomErrorMessage != null)
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
							}
							else
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", string.Format("Please enter a number between {0} and {1}", question.Question.MinNumValue, question.Question.MaxNumValue), "OK");
							}
							return false;
						}
						else if (!((question.Question.MinNumValue > 0 && result < question.Question.MinNumValue) || 
								   (question.Question.MaxNumValue > 0 && result > question.Question.MaxNumValue)))
						{
							continue;
						}
						// With bounds 1 to 100, an int answer of 150 reaches here and fails, and
						// so does 0 when the minimum is 1.
						if (question.Question.CustomErrorMessage != null)
						{
							_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
						}
						else
						{
							_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", string.Format("Please enter a number between {0} and {1}", question.Question.MinNumValue, question.Question.MaxNumValue), "OK");
						}
						return false;
					}
					else if (question.Question.Answer == null || question.Question.Answer.ToString() == "")
					{
						// An empty optional answer is set to null.
						if (question.Question.CanBeEmpty)
						{
							question.Question.Answer = null;
						}
						else
						{
							_dialogService.DisplayAlertAsync(question.Question.Text + " Required", "Please provide an answer for the question:\n\"" + question.Question.Text + "\"", "OK");
							return false;
						}
					}
				}
			}
			// VALIDATE HARVEST COUNTY
			if (_selectedSpecies.HarvestCountyRequired)
			{
				// County, land type, WMA and DMU are checked only when the species requires a
				// county. A WMA is required for a public land type when the county has WMAs, and a
				// DMU whenever a land type is chosen and the county has DMUs.
				if (SelectedCounty == null)
				{
					_dialogService.DisplayAlertAsync(Config.CountyDropdownTitle + " Required", "Please provide an answer for the question:\n\"" + Config.CountyDropdownTitle + "\"", "OK");
					return false;
				}
				// VALIDATE LAND TYPE
				if (SelectedLandType == null && _selectedSpecies.HarvestLandTypeRequired)
				{
					_dialogService.DisplayAlertAsync(Config.LandTypeDropdownTitle + " Required", "Please provide an answer for the question:\n\"" + Config.LandTypeDropdownTitle + "\"", "OK");
					return false;
				}
				if (SelectedLandType != null && SelectedLandType.Public)
				{
					if (FilteredWMAs?.Count > 0 && SelectedWMA == null)
					{
						_dialogService.DisplayAlertAsync(Config.WMADropdownTitle + " Required", "Please provide an answer for the question:\n\"" + Config.WMADropdownTitle + "\"", "OK");
						return false;
					}
				}
				if (SelectedLandType != null)
				{
					if (FilteredDMUs?.Count > 0 && SelectedDMU == null)
					{
						_dialogService.DisplayAlertAsync(Config.DMUDropdownTitle + " Required", "Please provide an answer for the question:\n\"" + Config.DMUDropdownTitle + "\"", "OK");
						return false;
					}
				}
			}

			// species
			if (!ValidateList(ListOfQuestions))
			{
				// ValidateList runs over the species questions again, then over the CWD and
				// land-dependent lists; each call also enforces the acknowledgement checkbox.
				return false;
			}

			// cwd
			if (ListOfCWDQuestions != null)
			{
				if (!ValidateList(ListOfCWDQuestions))
				{
					return false;
				}
			}

			// non wma
			if (LandDependentQuestion != null)
			{
				if (!ValidateList(LandDependentQuestion))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// With a WMACounties link table, keeps the WMAs linked to the county id, sorted by
		/// WMAName; for example, links from county 4 to WMAs 10 and 12 leave those two. Without
		/// links every configured WMA is used, unsorted. A null county leaves FilteredWMAs
		/// unchanged, and a county with no links gives an empty collection.
		/// </summary>
		private void FilterWMAs(County county = null)
		{
			if (county != null)
			{
				if (AppConfig.WMACounties != null && AppConfig.WMACounties.Any())
				{
					var countiesForWMA = AppConfig.WMACounties.Where(x => x.CountyCode == county.Id).ToList();
					var filteredWMAs = AppConfig.WildlifeManagementAreas.Where(x => countiesForWMA.Any(y => y.WMAID == x.WMAID));
					if (filteredWMAs != null)
					{
						FilteredWMAs = new ObservableCollection<WMA>(filteredWMAs.OrderBy(x => x.WMAName));
						return;
					}
				}
				else
				{
					//Particular counties in the requested vlaues are not set as a relationship, just use full list of wmas
					FilteredWMAs = new ObservableCollection<WMA>(AppConfig.WildlifeManagementAreas);
				}

			}
		}

		/// <summary>
		/// Follows the same rules as FilterWMAs, using DMUCounties and DeerManagementUnits and
		/// sorting by DMUName.
		/// </summary>
		private void FilterDMU(County county = null)
		{
			if (county != null)
			{
				if (AppConfig.DMUCounties != null && AppConfig.DMUCounties.Any())
				{
					var countiesForDMU = AppConfig.DMUCounties.Where(x => x.CountyCode == county.Id).ToList();
					var filteredDMUs = AppConfig.DeerManagementUnits.Where(x => countiesForDMU.Any(y => y.DMUID == x.DMUID));
					if (filteredDMUs != null)
					{
						FilteredDMUs = new ObservableCollection<DMU>(filteredDMUs.OrderBy(x => x.DMUName));
						return;
					}
				}
				else
				{
					FilteredDMUs = new ObservableCollection<DMU>(AppConfig.DeerManagementUnits);
				}

			}
		}

		/// <summary>
		/// Runs synchronously and returns true when the county's Id is in CwdCounties, false for a
		/// null list or no match.
		/// </summary>
		private bool IsCwdCountyAsync(County county)
		{
			if (county != null)
			{
				if (CwdCounties != null)
				{
					foreach (int id in CwdCounties)
					{
						if (id == county.Id)
						{
							return true;
						}
					}
				}
			}
			else
			{
				ValidateData();
			}

			return false;
		}

		/// <summary>
		/// Fetches drop-off locations from the service and replaces SampleDropDownLocations,
		/// setting it to null when the service returns null. The caller does not await it.
		/// </summary>
		private async void GetSampleDropOffLocationsAsync()
		{
			DropDownLocations dropDownLocations = await _gameCheckService.GetHarvestSampleLocations();
			if (dropDownLocations != null)
			{
				SampleDropDownLocations = dropDownLocations.Locations;
			}
			else
			{
				SampleDropDownLocations = null;
			}
		}

		/// <summary>
		/// Covers the page with the configured CWD alert; its button clears the county and opens
		/// the CWD web page with from set to CWDCheck.
		/// </summary>
		private void ShowCwdInfo()
		{
			Device.BeginInvokeOnMainThread(() => {
				FullPageMessageTitle = AppConfig.CWDCountyCheck.AlertTitle;
				FullPageMessageText = AppConfig.CWDCountyCheck.AlertMessage;
				FullPageMessageButtonText = "OK";
				FullPageMessageButtonCommand = new DelegateCommand(() => {
					ShowingFullPageMessage = false;
					NavigationParameters p = new NavigationParameters();
					p.Add("from", "CWDCheck");
					SelectedCounty = null;
					_navigationService
							.NavigateAsync("SyteTraWebPage?key=GameCheckCwdPage", p);
				});

				ShowingFullPageMessage = true;
			});
		}

		/// <summary>
		/// Clears answers on the selected species' question objects and on every question in
		/// ListOfQuestions; when the list was built from that species, these are the same objects.
		/// </summary>
		private void ClearAnswers()
		{
			if (SelectedSpecies?.Questions != null)
			{
				foreach (Question q in SelectedSpecies.Questions) {
					q.Answer = null;
				}
			}

			if (ListOfQuestions != null)
			{
				foreach (QuestionHelper q in ListOfQuestions)
				{
					q.Question.Answer = null;
				}
			}
		}

		/// <summary>
		/// Wraps questions for display, clearing each answer first. A question with
		/// ExtraQuestionCounties shows only when the chosen county is listed, or always when no
		/// county is chosen; a DateRange further requires today to fall in one of its ranges.
		/// Checkbox-type questions go to the acknowledgement properties instead of the list.
		/// </summary>
		private ObservableCollection<QuestionHelper> WrapQuestions(List<Question> questions)
		{
			var newList = new List<QuestionHelper>();

			var showCountyQuestion = true;
			if (questions != null)
			{
				foreach (var question in questions)
				{
					question.Answer = null;
					showCountyQuestion = true;

					if (question.DtoName == "CwdSampleDropLocation")
					{
						// The fetch is not awaited, so UpdateSampleQuestionOptions uses whatever
						// SampleDropDownLocations holds at this moment and leaves the options
						// alone while it is null.
						GetSampleDropOffLocationsAsync();

						_logService.Track("WrapQuestions", "put dropoff locations into answers variable");

						UpdateSampleQuestionOptions(question);
					}

					if (question.ExtraQuestionCounties != null && _selectedCounty != null)
					{
						if (question.ExtraQuestionCounties != null)
						{
							showCountyQuestion = ShowCountyQuestion(question);
						}
						else if (question.ExtraQuestionLandTypes != null)
						{
							showCountyQuestion = ShowCountyQuestion(question, false);
						}
					}

					//check for date range
					if (question.DateRange != null)
					{
						//check if current date is between date ranges
						if (showCountyQuestion)
						{
							// End dates are inclusive because both ends convert to midnight and
							// today is also taken at midnight. With two ranges, a day in either
							// range shows the question and a day between them hides it; a question
							// already hidden by its county stays hidden.
							DateTime current = DateTime.Now.Date;
							showCountyQuestion = false;
							foreach (Dates d in question.DateRange)
							{
								DateTime start = Convert.ToDateTime(d.StartDate);
								DateTime end = Convert.ToDateTime(d.EndDate);


								//if yes show county question
								if (current >= start && current <= end)
								{
									showCountyQuestion = true;
								}
							}
						}
					}

					//if its acknowledgement, show as a check-box	
					if (question.Type.ToString().ToLower() == "checkbox")
					{
						// The first checkbox question whose ExtraQuestionCounties include the
						// chosen county sets the acknowledgement and ends the loop, so questions
						// after it are not wrapped; a non-matching one clears the acknowledgement.
						if (question.ExtraQuestionCounties.Contains(SelectedCounty.Id))
						{
							IsAcknowledgementCheckboxVisible = true;
							AcknowledgementLabel = question.Text;
							AcknowledgementErrorText = question.Text;
							break;
						}
						else
						{
							IsAcknowledgementCheckboxVisible = false;
							AcknowledgementLabel = "";
							AcknowledgementErrorText = "";
						}

					}
					else
					{
						newList.Add(new QuestionHelper()
						{
							Question = question,
							IsVisible = showCountyQuestion,
						});
					}

				}
			}
			return new ObservableCollection<QuestionHelper>(newList);
		}

		/// <summary>
		/// In county mode, returns true when the chosen county is listed or the question has no
		/// county list, and false with a list but no county chosen. In land type mode, returns true
		/// only when the chosen land type is listed.
		/// </summary>
		private bool ShowCountyQuestion(Question q, bool isCounty = true)
		{
			if (isCounty)
			{
				if (q.ExtraQuestionCounties != null && _selectedCounty != null)
				{
					foreach (int i in q.ExtraQuestionCounties)
					{
						if (_selectedCounty.Id == i)
						{
							return true;
						}
					}
				}
				else if (q.ExtraQuestionCounties == null)
				{
					return true;
				}
			}
			else
			{
				if (q.ExtraQuestionLandTypes != null && _selectedLandType != null)
				{
					foreach (int i in q.ExtraQuestionLandTypes)
					{
						if (_selectedLandType.Id == i)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike WrapQuestions, wraps questions without clearing answers and marks every one
		/// visible.
		/// </summary>
		private ObservableCollection<QuestionHelper> RefreshQuestions(List<Question> questions)
		{
			var newList = new List<QuestionHelper>();

			if (questions != null)
			{
				foreach (var question in questions)
				{
					question.Answer = question.Answer;

					newList.Add(new QuestionHelper
					{
						Question = question,
						IsVisible = true
					});
				}
			}
			return new ObservableCollection<QuestionHelper>(newList);
		}

		/// <summary>
		/// Replaces the question's options with one Id and Description pair per location; an empty
		/// list leaves no options, and a null list leaves the options untouched.
		/// </summary>
		private void UpdateSampleQuestionOptions(Question q)
		{
			if (SampleDropDownLocations != null)
			{
				q.Options.Clear();

				foreach (var loc in SampleDropDownLocations)
				{
					q.Options.Add(new DropdownOption()
					{
						Id = loc.Id,
						Text = loc.Description
					});
				}
			}
		}

		/// <summary>
		/// Second validation pass used for each question list. A number that does not parse as an
		/// int is reported here only when AllowDecimal is off; decimal answers fall through to a
		/// decimal range check.
		/// </summary>
		private bool ValidateList(ObservableCollection<QuestionHelper> list)
		{
			foreach (QuestionHelper question in list)
			{
				if (question.IsVisible)
				{
					if (question.Question.Type == QuestionType.Number)
					{
						int result;
						//If value is not in acceptable format, then blank it out.
						if (question.Question.Answer == null
						|| (!int.TryParse(question.Question.Answer.ToString(), out result) && !question.Question.AllowDecimal))
						{
							if (question.Question.CanBeEmpty)
							{
								result = 0;
								question.Question.Answer = 0;
							}
							else
							{
								if (question.Question.CustomErrorMessage != null)
								{
									_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
								}
								else
								{
									_dialogService.DisplayAlertAsync(question.Question.Text + " Required", "Please enter a valid number for " + question.Question.Text, "OK");
								}
								return false;
							}
						}
						if (question.Question.ExpectedDigits > -1 && question.Question.Answer.ToString().Length != question.Question.ExpectedDigits)
						{
							if (question.Question.CustomErrorMessage != null)
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
							}
							else
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", string.Format("Please enter a {0} number for {1}.", question.Question.ExpectedDigits, question.Question.Text), "OK");
							}
							return false;
						}
						// Trace with AllowDecimal, bounds 1 to 10 and an answer of 2.5: the int
						// parse fails and result is 0, which misses the minimum. Since result is
						// 0, the decimal 2.5 is checked below and passes, while 12.5 would fail.
						if ((question.Question.MinNumValue <= 0 || result >= question.Question.MinNumValue)
							&& (question.Question.MaxNumValue <= 0 || result <= question.Question.MaxNumValue))
						{
							continue;
						}
						// A non-zero int outside the bounds fails at once; only a zero result gets
						// the decimal recheck.
						if (result != 0)
						{
							if (question.Question.CustomErrorMessage != null)
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
							}
							else
							{
								_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", string.Format("Please enter a number between {0} and {1}", question.Question.MinNumValue, question.Question.MaxNumValue), "OK");
							}
							return false;
						}
						decimal.TryParse(question.Question.Answer.ToString(), out decimal result3);
						if ((question.Question.MinNumValue <= 0 || !(result3 < (decimal)question.Question.MinNumValue))
						&& (question.Question.MaxNumValue <= 0 || !(result3 > (decimal)question.Question.MaxNumValue)))
						{
							continue;
						}
						if (question.Question.CustomErrorMessage != null)
						{
							_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", question.Question.CustomErrorMessage, "OK");
						}
						else
						{
							_dialogService.DisplayAlertAsync(question.Question.Text + " Invalid", string.Format("Please enter a number between {0} and {1}", question.Question.MinNumValue, question.Question.MaxNumValue), "OK");
						}
						return false;
					}
					else if (question.Question.Answer == null || question.Question.Answer.ToString() == "")
					{
						if (!question.Question.CanBeEmpty)
						{
							_dialogService.DisplayAlertAsync(question.Question.Text + " Required", "Please provide an answer for the question:\n\"" + question.Question.Text + "\"", "OK");
							return false;
						}
					}
				}
			}

			// Checked once per list, at the end; ShowRequiredResponse is sent to subscribers
			// before the alert is shown.
			if (!IsAcknowledgementCheckboxChecked && IsAcknowledgementCheckboxVisible)
			{
				MessagingCenter.Send<BriveLiomeCheckPageViewModel>(this, "ShowRequiredResponse");

                _dialogService.DisplayAlertAsync("Acknowledgement Required", "Please check the box to show that you acknowledged:\n\"" + AcknowledgementErrorText + "\"", "OK");
                return false;
			}

			return true;
		}
		#endregion
	}
}
