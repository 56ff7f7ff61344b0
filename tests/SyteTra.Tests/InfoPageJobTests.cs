using System;
using System.Collections.Generic;
using System.Linq;
using SyteTra.Core;
using SyteTra.Core.Controls;
using SyteTra.Core.Enums;
using SyteTra.Core.Models;
using SyteTra.Core.Utilities;
using SyteTra.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;
using Phone = PhoneState.Phone;

namespace SyteTra.Tests
{
    /// <summary>The information pages (tides, seas, sun and moon, feeding times, maps, trails, web, social, list).</summary>
    [Collection("Phone")]
    public class InfoPageJobTests
    {
        /// <summary>
        /// Builds the address the app is expected to load or hand out for a config key, for example
        /// ServerUrl + "/HUNTER_EDUCATION".
        /// </summary>
        static string Url(string key) => AppRun.ServerUrl + "/" + key;

        /// <summary>
        /// Starts TalteDor and passes its guest prompt, which those pages need first.
        /// </summary>
        static AppRun TalteDorGuest()
        {
            var run = new AppRun("TalteDor");
            run.Do("tap Continue as Guest");
            return run;
        }

        /// <summary>The last element of type T in the shown page tree (the top page's, when pages are stacked).</summary>
        static T Shown<T>(Element element) where T : class
        {
            // An element matches when it is a T or when its BindingContext is a T, so view models
            // are found as well as views.
            T found = element as T ?? (element as BindableObject)?.BindingContext as T;
            // Depth-first over logical children; a match found deeper or later replaces the
            // earlier one, so the last match in tree order is returned, and null when nothing
            // matches.
            foreach (var child in ((IElementController)element).LogicalChildren)
                found = Shown<T>(child) ?? found;
            return found;
        }

        /// <summary>
        /// Resolves the config service from CoreApp.Container and returns its Config object; tests
        /// change its Urls dictionary in place, and the running app then uses the changed address.
        /// </summary>
        static Config Config() => ((SyteTra.Core.Interfaces.IConfigService)CoreApp.Container.Resolve(typeof(SyteTra.Core.Interfaces.IConfigService), null)).Config;

        [Fact]
        public void TideStationShowsTodaysHighsAndLows()
        {
            using var run = new AppRun("CyroRex");
            // The tide page shows each station as a map pin named in the screen text.
            Assert.Contains("pin: Sewells Point, VA", run.Do("tap Tides"));
            var tides = run.Do("pin Sewells Point");
            Assert.Contains("== Today's Tides", tides);
            // Both a low and a high row must be listed for the day.
            Assert.Contains("- Low | ", tides);
            Assert.Contains("- High | ", tides);
        }

        [Fact]
        public void TideStationErrorMessageLeadsBack()
        {
            using var run = new AppRun("CyroRex");
            Config().Urls["TIDESDATAURL"] = "http://127.0.0.1:9/?station={0}"; // nothing listens there
            run.Do("tap Tides");
            // The wait gives the failing request time to end and the error dialog to appear.
            var error = run.Do("pin Sewells Point", "wait 10000");
            Assert.Contains("\"Error\"", error);
            // Dismissing the error returns to the Tides page.
            Assert.Contains("== Tides", run.Do("tap OK"));
        }

        [Fact]
        public void SeasStationOpensItsMarineForecastPage()
        {
            using var run = new AppRun("CyroRex");
            run.Do("tap Marine Forecast");
            var page = run.Do("pin Cape Henry");
            Assert.Contains("== Cape Henry", page);
            // The station's forecast page is a web page whose address carries the station id.
            Assert.Contains("web: " + Url("SEASDATAURL?station=44099"), page);
        }

        [Fact]
        public void SunAndMoonFollowZipCityDateAndToggle()
        {
            using var run = new AppRun("CyroRex");
            Assert.Contains("\"Richmond VA\"", run.Do("tap Sun & Moon"));
            // The location can be changed by ZIP code; the city and state then shown come from it.
            Assert.Contains("\"Norfolk VA\"", run.Do("tap Change Location", "type 1 23510", "tap Update"));
            // Typing a city and state instead of a ZIP also resolves.
            Assert.Contains("\"Seattle WA\"", run.Do("tap Change Location", "type 1 Seattle, WA", "tap Update"));
            // Tapping the first image switches to the moon phase view.
            Assert.Contains("\"Moon Phase\"", run.Do("tap image#1"));
            var day = DateTime.Today.AddDays(7);
            // The date is picked in yyyy-MM-dd form and then shown in long form, for example
            // "March 8, 2030" style, in the current culture.
            Assert.Contains(day.ToString("MMMM d, yyyy"), run.Do("tap Change Date", "pick 1 " + day.ToString("yyyy-MM-dd")));
        }

        [Fact]
        public void FeedingTimesLoadOnTheFirstPositionFix()
        {
            // Clearing the cached data makes the page fetch its days again on the first position
            // fix.
            CoreApp.UserAppData = null; // a new process: no days cached by an earlier run
            using var run = new AppRun("CyroRex");
            var page = run.Do("tap Feeding Times");
            Assert.Contains("\"Richmond VA\"", page);
            // Each listed day has a "1st Major:" line, so at least 30 lines means about a month of
            // days loaded.
            Assert.True(page.Split('\n').Count(l => l.Contains("1st Major:")) >= 30, page);
        }

        [Fact]
        public void BoatRampMapCoversItsPinsAndAPinLeadsToDirections()
        {
            using var run = new AppRun("CyroRex");
            // The wait lets the map move to the region covering the ramps before its center is
            // read.
            Assert.Contains("map at (37.24626, -76.30854)", run.Do("tap Boat Ramps", "wait 600"));
            // The live Map control is found in the page tree so its region and type can be checked
            // directly.
            var map = Shown<Map>(Application.Current.MainPage);
            // Five ramps 0.70 degrees of latitude and 1.59 of longitude apart: a diagonal near 100 miles.
            Assert.InRange(map.VisibleRegion.Radius.Miles, 45, 55);
            // The Satellite button must change the map's own type, not only the screen text.
            run.Do("tap Satellite");
            Assert.Equal(MapType.Satellite, map.MapType);
            Assert.Contains("- Launch Lanes | 2", run.Do("pin Gloucester Point"));
            // Counting hand-outs first lets the test compare only what this tap adds; Single
            // requires exactly one.
            var count = Phone.HandedOut.Count;
            run.Do("tap Get Directions");
            Assert.Contains("maps.google.com/maps?q=37.2466", Phone.HandedOut.Skip(count).Single());
        }

        [Fact]
        public void TrailStopChecklistSortsAndKeepsTicksAcrossVisits()
        {
            using var run = new AppRun("CyroRex");
            var list = run.Do("drawer", "tap Birding Trail", "tap Colonial Coast");
            Assert.Contains("- Kiptopeke State Park |", list);
            Assert.Contains("map at (37.69748, -76.75218)", run.Do("tap Map"));
            // The stop page loads its recent sightings after a short wait.
            var stop = run.Do("tap List", "select Kiptopeke", "wait 500");
            Assert.Contains("Recently Spotted", stop);
            Assert.Contains("- Peregrine Falcon |", stop);
            Assert.Contains("- Merlin |", stop);
            // Tapping a bird ticks it on the checklist before the page is left.
            run.Do("tap Peregrine Falcon", "back");
            Assert.Equal(5, run.Do("tap Map").Split("pin: ").Length - 1); // the kept map gets its stops once
            run.Do("tap List", "select Kiptopeke", "wait 500");
            // My Trail Checklist lists only ticked birds, so the tick survived leaving and
            // reopening the stop.
            var mine = run.Do("pick 1 My Trail Checklist");
            Assert.Contains("- Peregrine Falcon |", mine);
            Assert.DoesNotContain("Merlin", mine);
            // The stop's link opens inside the app as a web page whose address carries the site
            // name.
            Assert.Contains("web: " + Url("BIRDSITEURL?site=kiptopeke-state-park"), run.Do("tap More Information", "tap click here"));
            Assert.Contains("\"eBird Hotspot\"", run.Do("back", "back", "select Back Bay", "tap More Information")); // a link with no fee
        }

        [Fact]
        public void WebPagesLoadTheirLinksAndTheHybridPageRunsItsAction()
        {
            using var run = TalteDorGuest();
            run.Do("tap Hunting Info");
            // The waits give the web view time to load before the screen is read.
            Assert.Contains("web: " + Url("HUNTING_REGULATIONS"), run.Do("select Hunting Regulations", "wait 300"));
            run.Do("back");
            var hybrid = run.Do("select Hunter Education", "wait 300");
            Assert.Contains("web: " + Url("HUNTER_EDUCATION"), hybrid);
            // The link "/COURSES" resolves against the shown page: ServerUrl + "/HUNTER_EDUCATION"
            // becomes ServerUrl + "/COURSES"; the back button then returns to the first page.
            Assert.Contains("web: " + Url("HUNTER_EDUCATION"), run.Do("link /COURSES", "tap <"));
            Assert.Contains("web: " + Url("COURSES"), run.Do("tap >"));
            // Calls the page's script function with "hunter", which raises the app's alert with
            // that name.
            Assert.Contains("dialog: Alert - Hello hunter", run.Do("script hunter"));
            Assert.Contains("== Hunting Info", run.Do("tap OK", "tap Back to Hunting Info"));
        }

        [Fact]
        public void TheWebViewTestPageShowsItsPageAndItsScriptGreets()
        {
            using var run = new AppRun("CyroRex");
            // An HTML page is shown as "page:" followed by its text, with tags, scripts and styles
            // stripped and whitespace collapsed.
            Assert.Contains("web: page: HybridWebView Test Enter name:", run.Do("tap More", "select Web View Test"));
            Assert.Contains("dialog: Alert - Hello Ann", run.Do("script Ann"));
        }

        [Fact]
        public void WebBarGoesBackForwardAndRefreshesTheWebPage()
        {
            using var run = TalteDorGuest();
            run.Do("tap Hunting Info", "select Hunting Regulations", "wait 300");
            var web = Shown<CustomWebView>(Application.Current.MainPage);
            // After the link, nothing lies ahead, so ">" has no effect and the link page stays
            // shown.
            Assert.Contains("web: " + Url("FISHING_REGULATIONS"), run.Do("link /FISHING_REGULATIONS", "tap >"));
            Assert.False(web.CanGoForward);
            // The second "<" has no earlier page to load, so the first page stays and back is
            // disabled.
            Assert.Contains("web: " + Url("HUNTING_REGULATIONS"), run.Do("tap <", "tap <"));
            Assert.False(web.CanGoBack);
            Assert.Contains("web: " + Url("FISHING_REGULATIONS"), run.Do("tap >"));
            var loads = new List<WebNavigationEvent>();
            // The handler is added only now, so just the refresh load is recorded.
            web.Navigated += (sender, e) => loads.Add(e.NavigationEvent);
            Shown<SyteTraWebPageViewModel>(Application.Current.MainPage).BrowserRefreshCommand.Execute(null); // the bar's refresh is hidden
            Assert.Contains("web: " + Url("FISHING_REGULATIONS"), run.Do("wait 100"));
            // Exactly one Refresh load must happen, with no new page pushed into the history.
            Assert.Equal(new[] { WebNavigationEvent.Refresh }, loads);
        }

        [Fact]
        public void SocialMediaButtonsOpenAppLinksAndMail()
        {
            using var run = new AppRun("CyroRex");
            run.Do("drawer", "tap Social Media");
            var count = Phone.HandedOut.Count;
            // The third image is skipped; only the three tapped buttons must hand out, in tap
            // order.
            run.Do("tap image#1", "tap image#2", "tap image#4");
            Assert.Equal(new[] { "open " + Url("FACEBOOK_ANDROID"), "open " + Url("TWITTER"), "open mailto:outdoors@agency.example" },
                Phone.HandedOut.Skip(count));
        }

        [Fact]
        public void MoreListHandlesEachKindOfItem()
        {
            using var run = TalteDorGuest();
            run.Do("tap More");
            var count = Phone.HandedOut.Count;
            // The three items are an address, a social link and a page set to open in the browser;
            // each is handed out to the phone rather than shown inside the app.
            run.Do("select Agency Website", "wait 300", "select Facebook", "wait 300", "select Fishing Regulations", "wait 300");
            Assert.Equal(new[] { "open " + Url("AGENCY_WEBSITE"), "open " + Url("FACEBOOK_ANDROID"), "open " + Url("FISHING_REGULATIONS") },
                Phone.HandedOut.Skip(count));
            // A named page item opens that page inside the app.
            Assert.Contains("== Connect", run.Do("select Social Media", "wait 300"));
            run.Do("back", "tap Home", "tap Hunting Info");
            // From Hunting Info, the game check item loads inside the app as a web page.
            Assert.Contains("web: " + Url("HUNTGAMECHECKURL"), run.Do("select Hunt Game Check", "wait 300"));
        }

        /// <summary>The first kind that matches wins: address, item action, social, named pages, browser, then navigation.</summary>
        [Theory]
        [InlineData("Site", "AGENCY_WEBSITE", "OpenUri", "SOCIAL", false, "AGENCY_WEBSITE")]
        [InlineData("Site", "FACEBOOK", "HomePage", "SOCIAL", true, "FACEBOOK_ANDROID")]
        [InlineData("Wildlife Management Area Brochures", "chapter=FishingRegsPage", "HomePage", null, true, "HUNT_WMA_BROCHURES")]
        [InlineData("Regs", "chapter=FishingRegsPage", "HomePage", null, true, "FISHING_REGULATIONS")]
        public void ListItemKindsAreTriedInOrder(string name, string link, string type, string target, bool browser, string opened)
        {
            using var run = TalteDorGuest();
            run.Do("tap More");
            var count = Phone.HandedOut.Count;
            // The item is built in code and set as the list view model's SelectedItem, as a tap
            // would set it.
            var item = new ListPageItem { Name = name, Link = link, Type = Enum.Parse<SyteTraPageType>(type), TargetType = target, OpeninBrowser = browser };
            Shown<SyteTraListPageViewModel>(Application.Current.MainPage).SelectedItem = item;
            run.Do("wait 300");
            // The expected keys are space-separated, each expected as one hand-out in order.
            Assert.Equal(opened.Split(' ').Select(k => "open " + Url(k)), Phone.HandedOut.Skip(count));
        }

        [Theory]
        [InlineData("1 3 2", "High@1")]
        [InlineData("3 1 2", "Low@1")]
        [InlineData("1 2 3 2", "High@2")]
        [InlineData("2 1 0 1 2 1", "Low@2 High@4")]
        [InlineData("1 2", "")]
        public void TideTurningPointsAreHighsAndLows(string heights, string expected)
        {
            // If no app has run yet in this process, one is started and disposed so
            // CoreApp.Container exists before AppDataService is built.
            if (CoreApp.Container == null)
                new AppRun("CyroRex").Dispose();
            var start = DateTime.Today;
            // Readings are one minute apart, so a turning point's minute is its index in the
            // series.
            var series = heights.Split(' ').Select((h, i) => new TidePrediction { time = start.AddMinutes(i), waterHeight = double.Parse(h) }).ToList();
            var turns = new AppDataService(null, null).GetHighLowTides(series).Result;
            // Ends of the series never count: in "2 1 0 1 2 1" the 0 at minute 2 is a low and the
            // 2 at minute 4 a high, while "1 2" has no turns.
            Assert.Equal(expected, string.Join(" ", turns.Select(t => t.heightLabel + "@" + (int)(t.time - start).TotalMinutes)));
        }

        [Fact]
        public void FeedingDaysGetMoonImagesAndStarsFromThePhase()
        {
            using var run = new AppRun("CyroRex");
            // A month of days is asked for the fixed test position, starting today.
            var days = CoreApp.AppUtilities.GetFeedingTimes(37.5407, -77.4360).Result;
            Assert.Equal(31, days.Count);
            Assert.Equal(DateTime.Today, days[0].datadate.Date);
            foreach (var day in days)
            {
                var words = day.MoonPhaseText.ToLower().Split(' ');
                // One-word phases keep their name; two-word phases map First to "waxing_", Third
                // to "waning_", else the first word plus "_", then the second word, for example
                // "First Quarter" gives "waxing_quarter".
                var image = words.Length == 1 ? words[0] : (words[0] == "first" ? "waxing_" : words[0] == "third" ? "waning_" : words[0] + "_") + words[1];
                Assert.Equal("SyteTra.Core.Resources." + (words.Length == 1 ? image : "moon_" + image), day.MoonPhaseImage);
                Assert.Equal(string.Join("_", words) + ".png", day.phasefile);
                // Stars rise in steps of 20 percent: 45 percent gives 3, 81 percent gives 5.
                var stars = day.moonPhasePercentage <= 20 ? 1 : day.moonPhasePercentage <= 40 ? 2 : day.moonPhasePercentage <= 60 ? 3 : day.moonPhasePercentage <= 80 ? 4 : 5;
                Assert.Equal("star" + stars + ".png", day.starfile);
            }
        }

        [Fact]
        public void UnreachableSolunarServiceIsLoggedAndGivesNoDays()
        {
            using var run = new AppRun("CyroRex");
            Config().Urls["SOLUNARURL"] = "http://127.0.0.1:9/?"; // nothing listens there
            Assert.Empty(CoreApp.AppUtilities.GetFeedingTimes(37.5407, -77.4360).Result);
            // The failed call must be written to the log file in the phone's data folder.
            Assert.Contains("Failed API Call", System.IO.File.ReadAllText(System.IO.Path.Combine(Phone.DataFolder, "appcenter.log")));
        }

        [Theory]
        [InlineData("Alphabetical", "Avocet Crane Egret")]
        [InlineData("Taxonomical", "Crane Egret Avocet")]
        [InlineData("My Trail Checklist", "Egret")]
        [InlineData("Site Specialties", "Egret Avocet")]
        public void ChecklistSorts(string sort, string expected)
        {
            var trail = Trail();
            // Ticks the bird with id 3, Egret, as spotted.
            trail.FlipBirdStatus(3, true);
            // Taxonomical orders by TaxonomicBreakdown (Crane 1, Egret 2, Avocet 3); My Trail
            // Checklist keeps only ticked birds; Site Specialties keeps the stop's bird names in
            // their listed order.
            Assert.Equal(expected, string.Join(" ", trail.SetOrder(sort, new TrailStops { BirdNames = new List<string> { "Egret", "Avocet" } }).Select(b => b.Name)));
        }

        [Fact]
        public void TicksReachTheSameBirdInTheEbirdList()
        {
            var trail = Trail();
            trail.FlipBirdStatus(3, true);
            // Ticking by id also marks the eBird list entry with the same name.
            Assert.True(trail.EbirdsList.Single(b => b.Name == "Egret").HasBeenSpotted);
            // An id of -1 with a name unticks by name, clearing both lists.
            trail.FlipBirdStatus(-1, false, "Egret");
            Assert.False(trail.Birds.Single(b => b.Name == "Egret").HasBeenSpotted);
            Assert.False(trail.EbirdsList.Single(b => b.Name == "Egret").HasBeenSpotted);
        }

        /// <summary>
        /// Three species whose alphabetical, taxonomic and id orders all differ, so each sort gives
        /// a distinct result.
        /// </summary>
        static BirdTrailConfig Trail() => new BirdTrailConfig
        {
            Birds = new List<TrailSpecies>
            {
                new TrailSpecies { Id = 1, Name = "Crane", TaxonomicBreakdown = 1 },
                new TrailSpecies { Id = 2, Name = "Avocet", TaxonomicBreakdown = 3 },
                new TrailSpecies { Id = 3, Name = "Egret", TaxonomicBreakdown = 2 },
            },
            EbirdsList = new List<TrailSpecies> { new TrailSpecies { Name = "Egret" } },
        };
    }
}
