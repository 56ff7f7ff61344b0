/*
 * Backs a page that shows one trail stop: its name, description, accessibility, location and a
 * species list the user can sort, tick off as spotted, or group by taxonomy. OnNavigatedTo parses
 * the bird trail data from an embedded JSON resource, takes the trail stop from the navigation
 * parameters, restores the saved checklist file and picks a starting sort. The SelectedSort,
 * SelectedItem and SelectedTaxonomyItem setters respond to list choices by re-sorting, flipping
 * spotted status and writing the checklist back to that same file. MessagingCenter handlers,
 * registered again on each navigation, open species links, flip spotted status from the taxonomy
 * view and fetch recent sightings near the stop's coordinates. Commands open links in the in-app
 * web page or pass the stop's coordinates to the platform maps app.
 */
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using UIKit;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// Page state lives in bindable properties whose setters return early when the value is
    /// unchanged, so PropertyChanged is raised only on a real change.
    /// </summary>
    public class SyteTraTrailStopInfoPageViewModel : ViewModelBase
    {
        #region fields

        private Config _config;
        private List<TrailStops> _BirdStops;
        private string _trailStopAccessibility;
        private string _pageBackgroundImage;
        private bool _showMoreInformation;
        private bool _ebirdMode;
        /// <summary>
        /// Starts true and is only ever set to false in OnNavigatedTo, so once a stop without
        /// wildlife highlights has been shown, the label stays hidden for the rest of this view
        /// model's life.
        /// </summary>
        private bool _isWildlifeHighlightsLabelVisible = true;
        private bool _isFloraHighlightsLabelVisible;
        private DelegateCommand _pressMoreLessCommand;
        private DelegateCommand _pressDirectionsCommand;
        private DelegateCommand _pressLinkCommand;
        private DelegateCommand _pressEbirdLinkCommand;
        private DelegateCommand _pressWildlifeLinkCommand;
        private DelegateCommand _pressFeeLinkCommand;
        private ObservableCollection<string> _sortByValues;
        private TrailLocations _location;
        private string _trailStopName;
        private string _trailStopDescription;
        /// <summary>
        /// Button caption that PressMoreLessCommand switches between this text and "Less
        /// Information", in step with ShowMoreInformation.
        /// </summary>
        private string _moreLessInformationButton = "More Information";
        private List<TrailLocations> _trailLocations;
        private List<TrailSpecies> _ebirds;
        private BirdTrailConfig _birdData;
        private ObservableCollection<TrailSpecies> _itemList;
        private TrailSpecies _selectedItem;
        private int _selectedSort;
        private bool _taxonomymode;
        /// <summary>
        /// Source tag passed to each _logService.Track call in this class.
        /// </summary>
        private string LOG_SOURCE = "TrailList";
        private ObservableCollection<TaxonomyListItem> _itemListTaxonomy;
        private TaxonomyListItem _selectedTaxonomyItem;
        private TrailStops _trailStop;

        private INavigationService _navigationService;
        private IPageDialogService _dialogService;
        private ILocationService _locationService;
        private ILogService _logService;
        private IEbirdService _ebirdService;
        private bool test = false;
        #endregion

        public Config Config
        {
            get => _config;
            set
            {
                if (Equals(_config, value)) return;
                _config = value;
                this.OnPropertyChanged(nameof(Config));
            }
        }

        public List<TrailStops> BirdStops
        {
            get { return _BirdStops; }

            set
            {
                if (Equals(_BirdStops, value)) return;
                _BirdStops = value;
                this.OnPropertyChanged(nameof(BirdStops));
            }
        }

        public string TrailStopAccessibility
        {
            get { return _trailStopAccessibility; }

            set
            {
                if (string.Equals(_trailStopAccessibility, value)) return;
                _trailStopAccessibility = value;
                OnPropertyChanged(nameof(TrailStopAccessibility));

            }
        }

        public string PageBackgroundImage
        {
            get { return _pageBackgroundImage; }
            set
            {
                if (string.Equals(_pageBackgroundImage, value)) return;
                _pageBackgroundImage = value;
                OnPropertyChanged(nameof(PageBackgroundImage));

            }
        }

        public TrailLocations Location
        {
            get => _location;
            set
            {
                if (Equals(_location, value)) return;
                _location = value;
                this.OnPropertyChanged(nameof(Location));
            }
        }

        public string TrailStopName
        {
            get => _trailStopName;
            set
            {
                if (string.Equals(_trailStopName, value)) return;
                _trailStopName = value;
                this.OnPropertyChanged(nameof(TrailStopName));
            }
        }

        public string TrailStopDescription
        {
            get => _trailStopDescription;
            set
            {
                if (string.Equals(_trailStopDescription, value)) return;
                _trailStopDescription = value;
                this.OnPropertyChanged(nameof(TrailStopDescription));
            }
        }

        public List<TrailLocations> TrailLocations
        {
            get { return _trailLocations; }

            set
            {
                if (Equals(_trailLocations, value)) return;
                _trailLocations = value;
                this.OnPropertyChanged(nameof(TrailLocations));
            }
        }

        public List<TrailSpecies> EBirds
        {
            get { return _ebirds; }

            set
            {
                if (Equals(_ebirds, value)) return;
                _ebirds = value;
                this.OnPropertyChanged(nameof(EBirds));
            }
        }

        public BirdTrailConfig BirdData
        {
            get { return _birdData; }

            set
            {
                if (Equals(_birdData, value)) return;
                _birdData = value;
                OnPropertyChanged(nameof(BirdData));
            }
        }

        /// <summary>
        /// This class always replaces the whole collection and never edits it in place, so the
        /// binding gets a new collection after every re-sort.
        /// </summary>
        public ObservableCollection<TrailSpecies> ItemList
        {
            get { return _itemList; }

            private set
            {
                if (Equals(_itemList, value)) return;
                _itemList = value;
                OnPropertyChanged(nameof(ItemList));
            }
        }

        /// <summary>
        /// Grouped rows shown while TaxonomyMode is true; rebuilt from BirdData.GetTaxonomicList
        /// after each change to spotted status or group expansion.
        /// </summary>
        public ObservableCollection<TaxonomyListItem> ItemListTaxonomy
        {
            get { return _itemListTaxonomy; }

            private set
            {
                if (Equals(_itemListTaxonomy, value)) return;
                _itemListTaxonomy = value;
                OnPropertyChanged(nameof(ItemListTaxonomy));
            }
        }

        public TrailStops TrailStop
        {
            get { return _trailStop; }

            set
            {
                if (Equals(_trailStop, value)) return;
                _trailStop = value;
                OnPropertyChanged(nameof(TrailStop));
                // IsEBirdLinkVisible is computed from TrailStop, so it must be raised here or the
                // bound view would keep its old value.
                OnPropertyChanged(nameof(IsEBirdLinkVisible));
            }
        }

        /// <summary>
        /// True only when the stop has a non-empty eBird link; false while TrailStop is null.
        /// </summary>
        public bool IsEBirdLinkVisible => !string.IsNullOrEmpty(TrailStop?.EBirdLink);

        public bool ShowMoreInformation
        {
            get { return _showMoreInformation; }
            set
            {
                if (_showMoreInformation == value) return;
                _showMoreInformation = value;
                OnPropertyChanged(nameof(ShowMoreInformation));
            }
        }

        public string MoreLessInformationButton
        {
            get { return _moreLessInformationButton; }
            set
            {
                if (string.Equals(_moreLessInformationButton, value)) return;
                _moreLessInformationButton = value;
                OnPropertyChanged(nameof(MoreLessInformationButton));
            }
        }

        public DelegateCommand PressMoreLessCommand
        {
            get => _pressMoreLessCommand;
            set
            {
                if (Equals(_pressMoreLessCommand, value)) return;
                _pressMoreLessCommand = value;
                this.OnPropertyChanged(nameof(PressMoreLessCommand));
            }
        }

        public DelegateCommand PressDirectionsCommand
        {
            get => _pressDirectionsCommand;
            set
            {
                if (Equals(_pressDirectionsCommand, value)) return;
                _pressDirectionsCommand = value;
                this.OnPropertyChanged(nameof(PressDirectionsCommand));
            }
        }

        public DelegateCommand PressLinkCommand
        {
            get => _pressLinkCommand;
            set
            {
                if (Equals(_pressLinkCommand, value)) return;
                _pressLinkCommand = value;
                this.OnPropertyChanged(nameof(PressLinkCommand));
            }
        }

        public DelegateCommand PressEbirdLinkCommand
        {
            get => _pressEbirdLinkCommand;
            set
            {
                if (Equals(_pressEbirdLinkCommand, value)) return;
                _pressEbirdLinkCommand = value;
                this.OnPropertyChanged(nameof(PressEbirdLinkCommand));
            }
        }

        public DelegateCommand PressWildlifeLinkCommand
        {
            get => _pressWildlifeLinkCommand;
            set
            {
                if (Equals(_pressWildlifeLinkCommand, value)) return;
                _pressWildlifeLinkCommand = value;
                this.OnPropertyChanged(nameof(PressWildlifeLinkCommand));
            }
        }

        public DelegateCommand PressFeeLinkCommand
        {
            get => _pressFeeLinkCommand;
            set
            {
                if (Equals(_pressFeeLinkCommand, value)) return;
                _pressFeeLinkCommand = value;
                this.OnPropertyChanged(nameof(PressFeeLinkCommand));
            }
        }


        public ObservableCollection<string> SortByValues
        {
            get => _sortByValues;
            set
            {
                if (Equals(_sortByValues, value)) return;
                _sortByValues = value;
                this.OnPropertyChanged(nameof(SortByValues));
            }
        }

        public bool TaxonomyMode
        {
            get { return _taxonomymode; }
            set
            {
                if (_taxonomymode == value) return;
                _taxonomymode = value;
                OnPropertyChanged(nameof(TaxonomyMode));
            }
        }

        public bool IsWildlifeHighlightsLabelVisible
        {
            get => _isWildlifeHighlightsLabelVisible;
            set
            {
                if (_isWildlifeHighlightsLabelVisible == value)
                {
                    return;
                }

                _isWildlifeHighlightsLabelVisible = value;
                OnPropertyChanged(nameof(IsWildlifeHighlightsLabelVisible));

            }
        }
        public bool IsFloraHighlightsLabelVisible
        {
            get => _isFloraHighlightsLabelVisible;
            set
            {
                if (_isFloraHighlightsLabelVisible == value)
                {
                    return;
                }

                _isFloraHighlightsLabelVisible = value;
                OnPropertyChanged(nameof(IsFloraHighlightsLabelVisible));

            }
        }


        /// <summary>
        /// Are we looking at birds by most recently spotted?
        /// </summary>
        bool ebirdMode
        {
            get => _ebirdMode;
            set
            {
                if (_ebirdMode == value) return;
                // Set only by the SelectedSort setter; while true, SelectedItem flips species by
                // name with id -1 instead of by Id.
                _ebirdMode = value;
                OnPropertyChanged(nameof(ebirdMode));
            }
        }

        #region Constructor
        /// <summary>
        /// Stores the services, loads the local Config and builds the commands; page content is
        /// loaded later in OnNavigatedTo, not here.
        /// </summary>
        public SyteTraTrailStopInfoPageViewModel(ILocationService locationService,
                                                    IConfigService configService,
                                                    ILogService logService,
                                                    INavigationService navigationService,
                                                    IPageDialogService dialogService,
                                                    IEventAggregator eventAggregator,
                                                    IEbirdService ebirdService) : base(configService, eventAggregator)
        {
            this._navigationService = navigationService;
            this._dialogService = dialogService;
            this._locationService = locationService;
            this._logService = logService;
            this._ebirdService = ebirdService;
            _logService.Track(LOG_SOURCE, "BirdTrailList");

            this.Config = configService.GetLocalConfiguration();

            // The first press shows the extra section and sets the caption to "Less Information";
            // the next press hides it and restores "More Information".
            PressMoreLessCommand = new DelegateCommand(() =>
            {
                ShowMoreInformation = !ShowMoreInformation;
                if (ShowMoreInformation)
                {
                    MoreLessInformationButton = "Less Information";
                }
                else
                {
                    MoreLessInformationButton = "More Information";
                }

            });

            // OpenMapAsync is started without being awaited; its body contains no await, so it
            // runs to completion before the command returns.
            PressDirectionsCommand = new DelegateCommand(() =>
            {
                OpenMapAsync();
            });

            // FullPageMessageButtonCommand comes from ViewModelBase; here it hides the full-page
            // message and navigates back.
            FullPageMessageButtonCommand = new DelegateCommand(OnFullPageMessageButtonCommand);

            // Reads TrailStop at press time, so OnNavigatedTo must have set TrailStop before this
            // runs.
            PressLinkCommand = new DelegateCommand(() =>
            {
                NavigationParameters navparams = new NavigationParameters();
                navparams.Add("url", TrailStop.InfoLink);
                _navigationService.NavigateAsync("SyteTraWebPage?key=BirdSitePage", navparams);
            });

            // The eBird, fee and wildlife commands each navigate only when their link is non-null,
            // passing it as the "url" parameter to the same web page key.
            PressEbirdLinkCommand = new DelegateCommand(() =>
            {
                if (TrailStop.EBirdLink != null)
                {
                    NavigationParameters navparams = new NavigationParameters();
                    navparams.Add("url", TrailStop.EBirdLink);
                    _navigationService.NavigateAsync("SyteTraWebPage?key=BirdSitePage", navparams);
                }
            });

            PressFeeLinkCommand = new DelegateCommand(() =>
            {
                if (TrailStop.FeeLink != null)
                {
                    NavigationParameters navparams = new NavigationParameters();
                    navparams.Add("url", TrailStop.FeeLink);
                    _navigationService.NavigateAsync("SyteTraWebPage?key=BirdSitePage", navparams);
                }
            });

            PressWildlifeLinkCommand = new DelegateCommand(() =>
            {
                if (TrailStop.WildlifeHighlightsLink != null)
                {
                    NavigationParameters navparams = new NavigationParameters();
                    navparams.Add("url", TrailStop.WildlifeHighlightsLink);
                    _navigationService.NavigateAsync("SyteTraWebPage?key=BirdSitePage", navparams);
                }
            });
        }

        /// <summary>
        /// VM is navigated, load page contents.
        /// </summary>
        /// <param name="parameters"></param>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // The base handler runs first, before any page content is loaded.
            base.OnNavigatedTo(parameters);

            // Everything below reads BirdData, so the parsed trail data must be awaited before
            // anything else.
            BirdData = await getBirdData();

            PageBackgroundImage = BirdData.BackgroundImage;
            PageTitle = "Trail Info";

            // Order values for the dropdown
            SortByValues = new ObservableCollection<string>(BirdData.GetSortList());

            // Subscribe to events.
            MessagingCenter.Unsubscribe<TrailSpecies, string>(this, "ClickedMoreInformation");
            // Removing all three subscriptions before adding them again stops repeat visits from
            // registering duplicate handlers on this instance.
            MessagingCenter.Unsubscribe<TaxonomyListItem, TrailSpecies>(this, "ClickedSpecies");
            MessagingCenter.Unsubscribe<BirdTrailConfig, Boolean>(this, "SelectedEbird");
            // Opens the species info web page with the message argument as its url, then
            // unsubscribes itself, so only the first such message is handled until OnNavigatedTo
            // runs again.
            MessagingCenter.Subscribe<TrailSpecies, string>(this, "ClickedMoreInformation", (sender, arg) =>
            {
                string destinationurl = arg;
                NavigationParameters navparams = new NavigationParameters();
                navparams.Add("url", destinationurl);
                this._navigationService.NavigateAsync("SyteTraWebPage?key=BirdInfoPage", navparams);
                MessagingCenter.Unsubscribe<TrailSpecies, string>(this, "ClickedMoreInformation");

            });
            MessagingCenter.Subscribe<TaxonomyListItem, TrailSpecies>(this, "ClickedSpecies", (sender, arg) =>
            {
                TrailSpecies species = arg;
                // Finds the species in BirdData.Birds by Id and sets its spotted status to the
                // opposite of the flag carried in the message.
                BirdData.FlipBirdStatus(BirdData.Birds.Find(x => x.Id == species.Id).Id, !arg.HasBeenSpotted, "");
                this.ItemListTaxonomy = new ObservableCollection<TaxonomyListItem>(BirdData.GetTaxonomicList());
                // Writes the whole Birds list to the checklist file so the tick is kept across
                // sessions.
                SaveChecklist();
            });

            // A true argument fetches recent sightings near the stop's coordinates; false does
            // nothing.
            MessagingCenter.Subscribe<BirdTrailConfig, Boolean>(this, "SelectedEbird", async (sender, arg) =>
             {
                 if (arg == true)
                 {
                     _logService.Track(LOG_SOURCE, "Getting Ebird data");
                     double lat = TrailStop.Latitude;
                     double lng = TrailStop.Longitude;
                     var dataPack = BirdData;
                     // The result is stored on BirdData through the local alias, so
                     // BirdData.EbirdsList is what the next line reads.
                     dataPack.EbirdsList = await _ebirdService.GetEbirdsByLatLng(lat, lng, TrailStopName);
                     dataPack = null;
                     // Recently Spotted Mode for now.
                     ItemList = new ObservableCollection<TrailSpecies>(BirdData.EbirdsList);
                     // Copies HasBeenSpotted from the saved checklist onto each fetched species
                     // with the same Name, so earlier ticks show on the sightings list; unmatched
                     // species keep their fetched value.
                     var saveChecklist = LoadChecklist();
                     if (saveChecklist != null)
                     {
                         // Is this spotted previously?
                         foreach (TrailSpecies ebird in ItemList)
                         {
                             TrailSpecies match = saveChecklist.Find(x => x.Name == ebird.Name);
                             if (match == null) continue;
                             ebird.HasBeenSpotted = match.HasBeenSpotted;
                         }
                     }
                 }
             });

            // TrailStop is kept on this instance, so the parameter is read only while TrailStop is
            // still null; later visits reuse the stored stop even if a different one is passed.
            if (parameters.ContainsKey("TrailStop") || TrailStop != null)
            {
                if (TrailStop == null)
                {
                    TrailStop = (TrailStops)parameters["TrailStop"];
                    TrailStopName = TrailStop.Name;
                }

                // The flora label shows only when the stop has flora highlights, and this is
                // re-evaluated on every visit.
                IsFloraHighlightsLabelVisible = TrailStop.FloraHighlights != null;

                if (TrailStop.Accessibility != null)
                {
                    // BirdData turns the stop's Accessibility value into display text; the
                    // property keeps its previous text when the stop has none.
                    TrailStopAccessibility = BirdData.GetAccessibilityTypes(TrailStop.Accessibility);
                }

                if (TrailStop.WildlifeHighlights == null)
                {
                    IsWildlifeHighlightsLabelVisible = false;
                }

                // A saved checklist file takes priority over the default sort choices below.
                if (DependencyService.Get<IFileService>().FileExists("birdchecklist.json"))
                {
                    var savechecklist = DependencyService.Get<IFileService>().LoadFile("birdchecklist.json");
                    // An empty or whitespace-only file falls back to alphabetical order and
                    // returns, which also skips the name, description and Location assignments
                    // further down.
                    if (string.IsNullOrWhiteSpace(savechecklist))
                    {
                        ItemList = BirdData.SetOrder("Alphabetical");
                        return;
                    }
                    // The saved checklist replaces BirdData.Birds as a whole, so spotted flags
                    // from earlier sessions override the bundled data.
                    var checklist = JsonConvert.DeserializeObject<List<TrailSpecies>>(savechecklist);
                    BirdData.Birds = checklist;

                    // Setting index 4 runs the SelectedSort setter, which sets ebirdMode and
                    // TaxonomyMode and may already rebuild ItemList; the setter returns early if
                    // the index is already 4. The next line then builds the list again for that
                    // sort and this stop.
                    SelectedSort = 4;
                    ItemList = BirdData.SetOrder(BirdData.FindSortTypeFromId(SelectedSort), TrailStop);
                }
                else if (TrailStopName != null)
                {
                    // With no checklist file but a known stop name, the list starts as Recently
                    // Spotted; setting index 4 afterwards runs the setter, which may rebuild
                    // ItemList for that index.
                    ItemList = BirdData.SetOrder("Recently Spotted");
                    SelectedSort = 4;
                }
                else
                {
                    // With neither a checklist file nor a stop name, alphabetical order and index
                    // 0 are used.
                    ItemList = BirdData.SetOrder("Alphabetical");
                    SelectedSort = 0;
                }


                var trailLocations = BirdData.Locations;
                TrailStopName = TrailStop.Name;
                TrailStopDescription = TrailStop.LongDescription;

                // Takes the first location whose Id equals the stop's LocationId; if none matches,
                // Location keeps its previous value.
                foreach (var loc in trailLocations)
                {
                    if (loc.Id == TrailStop.LocationId)
                    {
                        Location = loc;
                        break;
                    }
                }
            }

        }
        #endregion

        public TrailSpecies SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The setter never stores value, so the getter keeps returning null, and every
                // selection, including the same row twice in a row, runs the flip below.
                if (Equals(_selectedItem, value)) return;
                // In ebirdMode the species is flipped with id -1 and its Name as username;
                // otherwise it is flipped by its Id with an empty username.
                int id = (ebirdMode) ? -1 : value.Id;
                var username = (ebirdMode) ? value.Name : "";
                BirdData.FlipBirdStatus(id, !(value.HasBeenSpotted), username);
                // In both modes, the eBird list for this stop name is saved, the list is re-sorted
                // with the current sort and the checklist file is rewritten.
                SaveEbirdList(TrailStopName, BirdData.EbirdsList);
                ItemList = BirdData.SetOrder(BirdData.FindSortTypeFromId(SelectedSort), TrailStop);
                SaveChecklist();
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public int SelectedSort
        {
            get => _selectedSort;
            set
            {
                if (_selectedSort == value) return;
                // Negative indices are ignored, and the previous sort stays in effect.
                if (value >= 0)
                {
                    _selectedSort = value;
                    OnPropertyChanged(nameof(SelectedSort));
                    int tmp = _selectedSort;
                    // Assigning the same value again hits the equality check above and returns at
                    // once.
                    SelectedSort = tmp;
                    // The Recently Spotted index turns ebirdMode on, which changes how
                    // SelectedItem flips species; every other index turns it off.
                    if (SelectedSort != BirdData.FindIdFromSortType("Recently Spotted"))
                    {

                        ebirdMode = false;
                    }
                    else
                    {
                        ebirdMode = true;
                    }
                    // The Taxonomical index switches to the grouped list and leaves ItemList
                    // unchanged; any other index rebuilds ItemList using that sort's Name from
                    // BirdData.Sort.
                    if (SelectedSort != BirdData.FindIdFromSortType("Taxonomical"))
                    {
                        TaxonomyMode = false;
                        ItemList = BirdData.SetOrder(BirdData.Sort[SelectedSort].Name, TrailStop);
                    }
                    else
                    {
                        TaxonomyMode = true;
                        this.ItemListTaxonomy = new ObservableCollection<TaxonomyListItem>(BirdData.GetTaxonomicList());
                    }
                }
            }
        }

        public TaxonomyListItem SelectedTaxonomyItem
        {
            get => _selectedTaxonomyItem;
            set
            {
                // Like SelectedItem, the value is never stored, so each selection toggles the
                // group again.
                if (Equals(_selectedTaxonomyItem, value)) return;
                // Toggles expansion on the row and on the matching BirdData.TaxonomyList entry
                // found by Taxonomy.Id, because the list below is rebuilt from BirdData.
                value.ShowBirds = !value.ShowBirds;
                BirdData.TaxonomyList.Find(x => x.Taxonomy.Id == value.Taxonomy.Id).ShowBirds = value.ShowBirds;
                this.ItemListTaxonomy = new ObservableCollection<TaxonomyListItem>(BirdData.GetTaxonomicList());
                OnPropertyChanged(nameof(SelectedTaxonomyItem));
            }
        }

        #region Ebird/ Checklist methods

        /// <summary>
        /// Passes the stop name and species list straight to the eBird service.
        /// </summary>
        public void SaveEbirdList(string tsn, List<TrailSpecies> ts)
        {
            _ebirdService.SaveEbirds(tsn, ts);
        }

        /// <summary>
        /// Serializes the whole BirdData.Birds list to JSON and saves it as birdchecklist.json, the
        /// same file OnNavigatedTo and LoadChecklist read.
        /// </summary>
        public void SaveChecklist()
        {
            DependencyService.Get<IFileService>().SaveFile("birdchecklist.json", JsonConvert.SerializeObject(BirdData.Birds));
        }

        /// <summary>
        /// Returns the deserialized checklist, or null when the file does not exist.
        /// </summary>
        public List<TrailSpecies> LoadChecklist()
        {
            if (DependencyService.Get<IFileService>().FileExists("birdchecklist.json"))
            {
                return JsonConvert.DeserializeObject<List<TrailSpecies>>(DependencyService.Get<IFileService>().LoadFile("birdchecklist.json"));
            }
            return null;
        }

        #endregion


        #region Public Methods


        /// <summary>
        /// Builds destination URLs from the stop's coordinates, formatted with InvariantCulture so
        /// the decimal separator is always a dot; for latitude 47.6 and longitude -122.3 the query
        /// becomes daddr=47.6%20-122.3, where %20 is an encoded space.
        /// </summary>
        public async Task OpenMapAsync()
        {

            var latitude = TrailStop.Latitude;

            var longitude = TrailStop.Longitude;

            var direction = "http://maps.apple.com/?daddr=";
            direction += latitude.ToString(CultureInfo.InvariantCulture) + "%20" + longitude.ToString(CultureInfo.InvariantCulture);
            // Android opens the other maps URL through Device.OpenUri; every other platform goes
            // through UIKit, which is the only place the direction string built above is used.
            if (Device.RuntimePlatform == "Android")
            {
                var url = "http://maps.google.com/?daddr=" + latitude.ToString(CultureInfo.InvariantCulture) + "%20" + longitude.ToString(CultureInfo.InvariantCulture);
                Device.OpenUri(new Uri(url));
            }
            else
#pragma warning disable CS0618 // Type or member is obsolete
                if (UIKit.UIApplication.SharedApplication.CanOpenUrl(new Foundation.NSUrl(direction)))
#pragma warning restore CS0618 // Type or member is obsolete
                {
                    UIApplication.SharedApplication.OpenUrl(new Foundation.NSUrl(direction));
                }
                else
                {
                    // When the URL cannot be opened, an alert with a single Ok button tells the
                    // user instead.
                    UIAlertView av = new UIAlertView("Error", "Maps is not supported on this device", (UIAlertViewDelegate)null, "Ok");
                    av.Show();
                }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the embedded trail JSON and passes it to the shared parser; OnNavigatedTo awaits
        /// this before reading BirdData.
        /// </summary>
        async Task<BirdTrailConfig> getBirdData()
        {
            var jsondata = GetJsonData();

            var configdata = await CoreApp.AppUtilities.GetBirdTrailData(jsondata);

            return configdata;
        }

        /// <summary>
        /// static Json file.
        /// </summary>
        /// <returns></returns>
        string GetJsonData()
        {
            string jsondata = string.Empty;
            // Reads the whole embedded resource into one string; the using block disposes the
            // reader and its stream.
            using (var reader = new StreamReader(CoreApp.StateAssembly.GetManifestResourceStream("BriveLio.Data.birdtrail.json")))
            {
                jsondata = reader.ReadToEnd();
            }
            return jsondata;
        }

        /// <summary>
        /// Opens the species information link in the in-app web page.
        /// </summary>
        void MoreInformationPressed(TrailSpecies sender, string arg)
        {
            string destinationurl = arg;
            NavigationParameters navparams = new NavigationParameters();
            navparams.Add("url", destinationurl);
            this._navigationService.NavigateAsync("SyteTraWebPage?key=BirdInfoPage", navparams);
            // Unsubscribing after navigating means later messages are ignored until OnNavigatedTo
            // subscribes again; these are the same steps as the inline ClickedMoreInformation
            // handler.
            MessagingCenter.Unsubscribe<TrailSpecies, string>(this, "ClickedMoreInformation");
        }

        /// <summary>
        /// Flips the spotted status of the species in the full list and refreshes the taxonomy list.
        /// </summary>
        void SpottedPressed(TaxonomyListItem sender, TrailSpecies arg)
        {
            // spot the bird
            TrailSpecies species = arg;
            // Same flip, taxonomy refresh and checklist save as the inline ClickedSpecies handler
            // in OnNavigatedTo.
            BirdData.FlipBirdStatus(BirdData.Birds.Find(x => x.Id == species.Id).Id, !(arg.HasBeenSpotted), "");
            this.ItemListTaxonomy = new ObservableCollection<TaxonomyListItem>(BirdData.GetTaxonomicList());
            SaveChecklist();
        }

        /// <summary>
        /// Same steps as the inline SelectedEbird handler: a true argument fetches sightings near
        /// the stop, shows them in ItemList and copies spotted flags from the saved checklist by
        /// Name.
        /// </summary>
        async void EBirdButtonPressed(BirdTrailConfig sender, Boolean arg)
        {
            if (arg == true)
            {
                _logService.Track(LOG_SOURCE, "Getting Ebird data");
                double lat = TrailStop.Latitude;
                double lng = TrailStop.Longitude;
                var dataPack = BirdData;
                dataPack.EbirdsList = await _ebirdService.GetEbirdsByLatLng(lat, lng, TrailStopName);
                dataPack = null;
                // Recently Spotted Mode for now.
                ItemList = new ObservableCollection<TrailSpecies>(BirdData.EbirdsList);
                var saveChecklist = LoadChecklist();
                if (saveChecklist != null)
                {
                    // Is this spotted previously?
                    foreach (TrailSpecies ebird in ItemList)
                    {
                        TrailSpecies match = saveChecklist.Find(x => x.Name == ebird.Name);
                        if (match == null) continue;
                        ebird.HasBeenSpotted = match.HasBeenSpotted;
                    }
                }
            }
        }

        async void OnFullPageMessageButtonCommand()
        {
            // The full-page message is cleared first, before the awaited back navigation leaves
            // the page.
            ShowingFullPageMessage = false;
            await _navigationService.GoBackAsync();
        }
        #endregion
    }
}
