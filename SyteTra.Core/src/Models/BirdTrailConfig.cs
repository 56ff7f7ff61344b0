/*
 * Models one bird trail as a root object with helper types for its locations, stops, species, sort
 * options, taxonomy groups and accessibility labels. Views read it through lookups that turn sort
 * ids into names and accessibility ids into text. SetOrder turns a sort name into a new observable
 * list of species, and GetTaxonomicList groups species by taxonomy once and caches the groups.
 * Spotted state lives on TrailSpecies objects that Birds, the stop lists and EbirdsList refer to,
 * and FlipBirdStatus keeps the trail list and the eBird list in step by matching names. Taps on
 * species and info buttons leave the model only as MessagingCenter messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using Prism.Commands;
using Xamarin.Forms;

namespace SyteTra.Core.Models
{
    //BirdTrailConfig is the Root class of the data. All the information sent by the api is stored here.
    //It also provides methods for ordering the BirdList.
    public class BirdTrailConfig
    {
        public string BackgroundImage { get; set; }
        public string LogoImage { get; set; }
        public List<TrailLocations> Locations { get; set; }
        public List<TrailStops> Stops { get; set; }
        /// <summary>
        /// The species objects held here are the same instances that SetBirdsToStops puts into each
        /// stop, so a change to HasBeenSpotted shows through every list that holds them.
        /// </summary>
        public List<TrailSpecies> Birds { get; set; }
        public List<SortTypes> Sort { get; set; }
        public List<TaxonomyTypes> Taxonomy { get; set; }

        public List<TaxonomyListItem> TaxonomyList { get; set; }
        public List<AccessibilityTypes> Accessibility { get; set; }

        /// <summary>
        /// Matched to Birds by Name only, never by Id, because species built from eBird records get
        /// no Id.
        /// </summary>
        public List<TrailSpecies> EbirdsList { get; set; }

        ///Private method used by GetTaxonomicList method
        List<TrailSpecies> GetBirdsOfType(TaxonomyTypes type)
        {
            // Selects the birds whose TaxonomicBreakdown equals the type's Id and copies them into
            // a new list, so the result no longer depends on the query. A type with no birds gives
            // an empty list.
            IEnumerable<TrailSpecies> specificOrderDictionary =
    Birds.Where(b => b.TaxonomicBreakdown == type.Id);

            List<TrailSpecies> newList = new List<TrailSpecies>();

            foreach (TrailSpecies bird in specificOrderDictionary)
            {
                newList.Add(bird);
            }

            return newList;
        }

        ///Creates a new list containing pairs of bird types and their corresponding descriptions
        public List<TaxonomyListItem> GetTaxonomicList()
        {
            // The groups are built only on the first call. Later calls return the same cached list
            // even if Birds or Taxonomy have changed, unless TaxonomyList is set back to null.
            if(TaxonomyList == null)
            {
                
                List<TaxonomyListItem> newList = new List<TaxonomyListItem>();
                TaxonomyListItem newItem;

                // Creates one item per taxonomy entry, in Taxonomy order, including types with no
                // birds.
                foreach (TaxonomyTypes taxonomy in Taxonomy)
                {
                    newItem = new TaxonomyListItem(GetBirdsOfType(taxonomy), taxonomy);
                    newList.Add(newItem);
                }
                this.TaxonomyList = newList;
                return newList;
            }
            return TaxonomyList;
            
        }

        //Gets the name of the sort type with the given id.
        public string FindSortTypeFromId(int SortIndex)
        {
            // The id must exist in Sort: Find returns null when nothing matches, and reading Name
            // then throws. With duplicate ids, the first match wins.
            return Sort.Find(
                delegate (SortTypes x) {
                    return x.Id == SortIndex;
                }
            ).Name;
        }

        //Gets the id of the sort type with the given name.
        public int FindIdFromSortType(String tax)
        {
            // The name must match exactly and case-sensitively; a name that is not found throws
            // when Id is read.
            return Sort.Find(
                delegate (SortTypes x)
                {
                    return x.Name == tax;
                }
            ).Id;
        }

        //Populates each stop with the full list of birds.
        public void SetBirdsToStops()
        {
            // Gives every stop a new list holding every bird, whatever names the stop's BirdNames
            // holds, and replaces any list the stop had before.
            foreach (TrailStops stop in this.Stops)
            {
                stop.Birds = new List<TrailSpecies>();
                foreach (TrailSpecies bird in this.Birds)
                {
                    stop.Birds.Add(bird);
                }
            }
        }

        public void SetSpottedBirds()
        {

        }

        /// <summary>
        /// Returns the names in Sort order, so an index into this list is a position in Sort and
        /// not a sort Id.
        /// </summary>
        public List<string> GetSortList()
        {
            List<string> returnList = new List<string>();
            foreach (SortTypes eachSort in this.Sort)
            {
                returnList.Add(eachSort.Name);
            }
            return returnList;
        }

        /// <summary>
        /// Has two modes, chosen by ebirdName. With the default empty name, the bird is found by id
        /// and toggled, and val is ignored. With a name, both the eBird entry and the trail bird of
        /// that name are set to val.
        /// </summary>
        public void FlipBirdStatus(int birdid, bool val, string ebirdName="")
        {
            if (ebirdName.Equals(""))
            {
                var bird = Birds.Find(
                    delegate (TrailSpecies x)
                    {
                        return x.Id == birdid;
                    }
                );

                var birdName = bird.Name;

                // Toggles rather than sets. If the two flags already differ, they stay different:
                // trail true and eBird false become trail false and eBird true. When no eBird
                // entry shares the name, only the trail bird changes.
                bird.HasBeenSpotted = !bird.HasBeenSpotted;
                    var ebird = EbirdsList.Find(
                        delegate (TrailSpecies y)
                        {
                            return y.Name == birdName;
                        }
                        );
                if (ebird != null)
                {
                    ebird.HasBeenSpotted = !ebird.HasBeenSpotted;
                }
            }
            else 
            {
                // The name must exist in EbirdsList, or setting the flag throws. A trail bird with
                // the same name is updated only if one exists.
                var ebird = EbirdsList.Find(
                    delegate (TrailSpecies x)
                        {
                            return x.Name == ebirdName;
                        }
                        );
                ebird.HasBeenSpotted = val;

                var bird = Birds.Find(
                    delegate (TrailSpecies x)
                    {
                        return x.Name == ebirdName;
                    });
                if (bird != null)
                {
                    bird.HasBeenSpotted = val;
                }
            }
        }

        public void CallEbirdApi()
        {
            // Only publishes the SelectedEbird message with the value true; any work happens in
            // whatever subscribes to that message.
            MessagingCenter.Send<BirdTrailConfig, bool>(this, "SelectedEbird", true);
        }

        /// <summary>
        /// Maps a sort name, matched exactly, to a new ObservableCollection. Unknown names fall to
        /// the default branch and return Birds in their original order.
        /// </summary>
        public ObservableCollection<TrailSpecies> SetOrder(string property, TrailStops stop = null)
        {
            ObservableCollection<TrailSpecies> bset = null;

            IEnumerable<TrailSpecies> list = null;

            switch (property)
            {
                case "Alphabetical":
                    list = Birds.OrderBy( b => b.Name);
                    break;
                case "Taxonomical":
                    list = Birds.OrderBy(b => b.TaxonomicBreakdown);
                    break;
                case "My Trail Checklist":
                    // Keeps only spotted birds. Every key in the sort is true, so the stable sort
                    // leaves them in Birds order.
                    list = Birds.Where(b => b.HasBeenSpotted)
                        .OrderByDescending(b
                            => b.HasBeenSpotted);
                    break;
                // Needs a non-null stop. Birds come out in BirdNames order, and a name with no
                // matching bird adds a null entry.
                case "Site Specialties":
                    var nlist = new List<TrailSpecies>();
                    foreach (var bid in stop.BirdNames)
                    {
                        TrailSpecies nTrailSpecies = Birds.Find(
                            delegate(TrailSpecies x)
                            {
                                return bid == x.Name;
                            }
                        );
                        nlist.Add(nTrailSpecies);
                    }
                    list = nlist;
                    break;
                // Leaves list null, so SetOrder returns null for this case and only the
                // SelectedEbird message goes out.
                case "Recently Spotted":
                    this.CallEbirdApi();
                    break;
                default:
                    list = Birds.Select(b => b);
                    break;
            }

            // Copies the sequence into a snapshot, so later changes to Birds do not appear in the
            // returned collection.
            if(list != null)
            {
                var newList = new List<TrailSpecies>();
                foreach (TrailSpecies trailSpecies in list)
                {
                    newList.Add(trailSpecies);
                }
                bset = new ObservableCollection<TrailSpecies>(newList);
            }

            return bset;
        }

        //Returns a string containing the accessibility string based on the given ids.
        public string GetAccessibilityTypes(List<int> ids)
        {
            // Joins each id's name followed by a newline, in the order of ids. With Ramp as id 1
            // and Parking as id 2, ids [2,1] give "Parking\nRamp\n". An empty list gives "", an
            // unknown id throws, and duplicate ids repeat their name.
            string text = "";
            foreach (var id in ids)
            {
                var y = Accessibility.Find(
                    delegate (AccessibilityTypes x)
                    {
                        return x.Id == id;
                    }
                ).Name + "\n";
                text += y;
                
            }
            return text;
        }
    }

    /// <summary>
    /// Id is compared against TrailSpecies.TaxonomicBreakdown when birds are grouped.
    /// </summary>
    public class TaxonomyTypes
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class TrailLocations
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<TrailAccessibilityTypes> Accessibility { get; set; }

    }

    public class TrailAccessibilityTypes
    {
        public int Id { get; set; }

    }

    /// <summary>
    /// BirdNames holds species names, which SetOrder and GetBirds match against TrailSpecies.Name.
    /// Birds is filled by SetBirdsToStops.
    /// </summary>
    public class TrailStops
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public TrailStopTypes[] StopTypes { get; set; }
        public int LocationId { get; set; }
        public List<string> BirdNames { get; set; }
        public List<TrailSpecies> Birds { get; set; }
        public string TypesOfBirds { get; set; }
        public string BestBirdingSeasons { get; set; }
        public string Tips { get; set; }
        public string WildlifeHighlights { get; set; }
        public string WildlifeHighlightsLink { get; set; }
        public string FloraHighlights { get; set; }
        /// <summary>
        /// These three default to empty strings, so they are not null unless a null is set on them.
        /// </summary>
        public string LocName { get; set; } = "";
        public string Amenities { get; set; } = "";
        public string InfoLink { get; set; } = "";
        public List<int> Accessibility { get; set; }
        public List<TrailSpecies> EBirds { get; set; }

        /// <summary>
        /// Stores the given list itself, not a copy.
        /// </summary>
        public void SetEbirds(List<TrailSpecies> eb)
        {
            this.EBirds = eb;
        }
        public bool FeeRequired { get; set; }
        public string FeeMessage { get; set; }
        public string FeeLink { get; set; }
        public string EBirdLink { get; set; }

        /// <summary>
        /// Builds a comma-separated list of at most 15 names. With 20 names, the first 15 are each
        /// followed by ", " and then "..." is added. With exactly 15, the last name has no comma
        /// but "..." is still added. Birds must already be filled and must hold every name, or the
        /// lookup throws.
        /// </summary>
        public string GetBirds
        {
            get
            {
                var birdCount = BirdNames.Count;
                var text = new StringBuilder();
                var max = 15;
                var count = 0;

                foreach (string bid in BirdNames)
                {
                    count += 1;
                    
                    // The name written out is the found bird's Name, which equals bid.
                    var curr = Birds.Find(delegate(TrailSpecies x) {return bid == x.Name;}).Name;
                    if (count != birdCount)
                    text.Append(curr + ", ");
                    else 
                        text.Append(curr);
                    if (count == max)
                    {
                        text.Append("...");
                        break;
                    }

                }
                return text.ToString();
            }
        }
    }

    public class TrailStopTypes
    {
        public int Id { get; set; }

    }

    //This class contains the definitions for the species of Birds that are avilable along bird trails.
    public class TrailSpecies
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int TaxonomicBreakdown { get; set; }
        public string WikiLink { get; set; }
        /// <summary>
        /// Used as the payload of ClickedMoreInformation unless a link is set.
        /// </summary>
        public string AudubonLink { get; set; } = "https://www.audubon.org/news/welcome-new-audubonorg";
        public bool HasBeenSpotted { get; set; } 


        public DelegateCommand ClickedInfo { get; set; }
        /// <summary>
        /// Both constructors create ClickedInfo, so every instance has a command to bind.
        /// </summary>
        public TrailSpecies()
        {
            this.ClickedInfo = new DelegateCommand(ClickedInfoCommand);
        }

        /// <summary>
        /// Copies only comName from the eBird record, so Id and TaxonomicBreakdown stay 0, and such
        /// birds can be matched only by name.
        /// </summary>
        public TrailSpecies(EbirdInfo ebird, bool hasBeenSpotted = false)
        {
            this.Name = ebird.comName;
            this.HasBeenSpotted = hasBeenSpotted;
            this.ClickedInfo = new DelegateCommand(ClickedInfoCommand);
        }
        /// <summary>
        /// Publishes the current AudubonLink, whatever it holds at the moment of the tap.
        /// </summary>
        public void ClickedInfoCommand()
        {
            //Observer between bird page and the view
            MessagingCenter.Send<TrailSpecies, string>(this, "ClickedMoreInformation", AudubonLink);
        }
    }

    public class SortTypes
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class TaxonomyListItem
    {
        public List<TrailSpecies> Birds { get; set; }

        public TaxonomyTypes Taxonomy { get; set; }
        public bool ShowBirds { get; set; }
        public int AllocatedHeight { get; set; } = 50;

        public TaxonomyListItem(List<TrailSpecies> b, TaxonomyTypes t)
        {
            this.Birds = b;
            // Scales the 50 height units by the bird count, so 4 birds give 200 and an empty group
            // gives 0.
            this.AllocatedHeight *= b.Count;
            this.Taxonomy = t;
        }

        /// <summary>
        /// The getter always returns null. Every set, including a null value, only sends
        /// ClickedSpecies with that value.
        /// </summary>
        public TrailSpecies SelectedItem {
            get { return null; }
            set
            {
                //Observer between bird page and the view
                MessagingCenter.Send<TaxonomyListItem, TrailSpecies>(this, "ClickedSpecies", value);
            }
        }
    }

    /// <summary>
    /// Name is the text that GetAccessibilityTypes writes for a matching Id.
    /// </summary>
    public class AccessibilityTypes
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
