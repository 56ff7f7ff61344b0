using System.Linq;
using Microsoft.Practices.Unity;
using SyteTra.Core.Interfaces;
using Xunit;

namespace SyteTra.Tests
{
    /// <summary>Harvest reports, tags and config-driven forms in TalteDor, with Jane Sample's licence stored.</summary>
    [Collection("Phone")]
    public class GameCheckJobTests
    {
        /// <summary>
        /// Each AppRun resets the server and uses a fresh data folder, so every test must add the
        /// licence again; the No/Okay/No taps answer the dialogs that follow saving it, and the
        /// final back leaves the licence pages.
        /// </summary>
        static AppRun Licensed()
        {
            var run = new AppRun("TalteDor");
            run.Do("tap Continue as Guest", "tap My Licenses", "tap Add Another License", "type 1 05", "type 2 01", "type 3 1988",
                "type 4 Sample", "tap Save and Submit", "tap Jane Sample Ind", "tap Save", "tap No", "tap Okay", "tap No", "back");
            return run;
        }

        /// <summary>
        /// The first tap is the form's submit button and the second confirms it in the dialog; the
        /// returned screen holds the outcome dialog, whether a validation stop or a send result.
        /// </summary>
        static string Save(AppRun run) => run.Do("tap Save and Submit", "tap Submit");

        [Fact]
        public void HarvestReportedOnlineNotchesTheTag()
        {
            // Disposing the run at the end of the test disposes the phone and sets the phone back
            // online, so a test that goes offline does not leak that into the next one.
            using var run = Licensed();
            // The number after pick or type addresses the n-th picker or entry on the page,
            // matching the picker#n labels in the screen text; here species fields start at picker
            // 3.
            run.Do("tap Harvest Tags", "select Deer Tag 1", "pick 3 Doe", "pick 5 Henrico", "pick 6 Central Piedmont");
            // With Henrico chosen, no CWD text appears; choosing Warren elsewhere makes the CWD
            // question and sampling-station text show.
            Assert.DoesNotContain("CWD", run.Screen);
            // The weapon picker is left unanswered, so validation stops on it before the form is
            // sent.
            Assert.Contains("dialog: Weapon Required", Save(run));
            run.Do("tap OK", "pick 4 Firearm");
            // Carriage returns are stripped so the two-line assertion holds whatever line endings
            // the screen text uses.
            Assert.Contains("Confirmation Number:\nGC5002", Save(run).Replace("\r", ""));
            Assert.Contains("== Game Check History", run.Do("tap OK"));
            // The tag list groups the reported tag under Notched once the harvest has been
            // accepted.
            Assert.Contains("Deer Tag 1 | Notched", run.Do("back", "tap Harvest Tags", "tap Notched"));
        }

        [Fact]
        public void AHarvestDateAndTimeChangedByKeyboardAreTheOnesSent()
        {
            using var run = Licensed();
            // Yesterday is used so the date differs from the default and is still within the
            // accepted window; year, month and day go into entries 4, 2 and 3.
            var day = System.DateTime.Today.AddDays(-1);
            run.Do("tap Harvest Tags", "select Deer Tag 1", "type 4 " + day.ToString("yyyy"), "type 2 " + day.ToString("MM"), "type 3 " + day.ToString("dd"),
                "pick time 07:30 AM", "pick 3 Doe", "pick 4 Firearm", "pick 5 Henrico", "pick 6 Central Piedmont");
            Save(run);
            // The history row must show the typed date in invariant MM/dd/yyyy form with the
            // picked time, which proves the edited values, not the defaults, reached the record.
            Assert.Contains("Date | " + day.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 07:30:00 | Time | 7:30 AM", run.Do("tap OK"));
        }

        [Fact]
        public void ATurkeyReportedTodayIsSentWhenItsWindowIsOneDay()
        {
            using var run = Licensed();
            // Turkey tags have one field fewer before species details, so their pickers sit one
            // position lower than the deer tag's.
            run.Do("tap Harvest Tags", "select Spring Turkey Tag", "pick 2 Gobbler", "pick 3 Shotgun", "pick 4 Henrico", "pick 5 Central Piedmont");
            Assert.Contains("Confirmation Number:\nGC5002", Save(run).Replace("\r", ""));
        }

        [Fact]
        public void TheCwdAnswerShowsAndHidesTheDropOffQuestion()
        {
            using var run = Licensed();
            run.Do("tap Harvest Tags", "select Deer Tag 1", "pick 3 Doe", "pick 4 Firearm", "pick 5 Warren");
            // Answering Yes at picker 6 adds the drop-off question to the form.
            Assert.Contains("\"Sample drop-off location\"", run.Do("pick 6 Yes"));
            // After a land type is picked, answering No removes the question again.
            Assert.DoesNotContain("\"Sample drop-off location\"", run.Do("pick 8 Private Land", "pick 6 No"));
            Assert.Contains("dialog: Game Check Sent", run.Do("pick 8 Northern", "tap Save and Submit", "tap Submit"));
        }

        [Fact]
        public void HarvestReportedOfflineIsSentWhenOnline()
        {
            using var run = Licensed();
            // The tag is found by number while offline, so the lookup works from local data.
            run.Do("offline", "tap Report a Harvest", "type 1 3", "tap Lookup", "pick 4 Doe", "pick 5 Archery", "pick 6 Henrico", "pick 7 Central Piedmont");
            Assert.Contains("dialog: No Web Connection", Save(run));
            // The unsent record stays on the history screen marked NOT SENT.
            Assert.Contains("** NOT SENT **", run.Do("tap OK"));
            // An extra Number question with an empty answer is added to the stored record before
            // sending, so the send must still succeed with a blank numeric answer.
            GameChecks().Records.Single().Data.Questions.Add(new SyteTra.Core.Models.Question { Type = SyteTra.Core.Models.QuestionType.Number, DtoName = "EstimatedWeight", Answer = "" });
            // Going online alone triggers sending the saved harvest, with no tap on the record.
            Assert.Contains("dialog: Game Check Sent - Your saved harvest has been sent.", run.Do("online"));
            Assert.Contains("Conf Number | GC5002", run.Do("tap OK", "drawer", "tap Harvest History"));
        }

        [Fact]
        public void HistoryShowsTheServersRecordsPerCustomer()
        {
            using var run = Licensed();
            // A second licence for another customer is stored so the history page has two
            // customers to choose between.
            run.Do("tap My Licenses", "tap Add Another License", "type 1 11", "type 2 12", "type 3 1975", "type 4 Public",
                "tap Save and Submit", "tap OK", "tap OK", "tap Save", "tap No", "back", "drawer", "tap Harvest History");
            Assert.Contains("GC5001", run.Screen);
            // Picking the second customer hides the record that belongs to the first one.
            Assert.DoesNotContain("GC5001", run.Do("pick 1 John"));
            Assert.Contains("GC5001", run.Do("pick 1 Jane"));
        }

        [Fact]
        public void HistoryOpensFromTheDrawerWithNoLicenceStored()
        {
            // A new run with no licence added; the drawer entry must open history regardless.
            using var run = new AppRun("TalteDor");
            Assert.Contains("== Game Check History", run.Do("tap Continue as Guest", "drawer", "tap Harvest History"));
        }

        [Fact]
        public void TagLookupByNumber()
        {
            using var run = Licensed();
            // Tag number 99 matches no tag; entering it again and looking up gives the No Tag
            // Found dialog.
            run.Do("offline", "tap Report a Harvest", "type 1 99");
            Assert.Contains("dialog: No Tag Found", run.Do("tap Lookup"));
            // Tag 5 exists but its season is closed, so lookup stops with Out of Season.
            Assert.Contains("dialog: Out of Season", run.Do("tap OK", "type 1 5", "tap Lookup"));
            // A valid tag fills the species picker, shown as picker 3, with Deer.
            Assert.Contains("picker#3 <Select a species>: Deer", run.Do("tap OK", "type 1 3", "tap Lookup"));
        }

        [Fact]
        public void PrimaryHuntersOpenTagOpensTheHarvestReportPage()
        {
            using var run = Licensed();
            // The tag row is selected by its deadline text, today plus 91 days in invariant
            // MM/dd/yyyy form, matching how the list renders it.
            run.Do("tap Hunting Info", "tap Primary Hunter Tags", "select Deadline: " + System.DateTime.Today.AddDays(91).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            Assert.Contains("== Harvest Report", run.Screen);
            // The report page loads the pass-through address carrying the stored licence number
            // and customer id.
            Assert.Contains("GAMECHECKPASSTHROUGH?licensenumber=2024000103&customerid=100001", run.Screen);
        }

        [Fact]
        public void MapPinComesBackToTheLocationQuestion()
        {
            using var run = Licensed();
            run.Do("tap Harvest Tags", "select Deer Tag 1", "pick 5 Warren");
            Assert.Contains("CWD sampling station", run.Screen);
            // Tapping the map at a coordinate drops a pin there, and the pin text carries that
            // coordinate.
            run.Do("tap Show Map", "maptap 37.6 -77.5");
            Assert.Contains("pin: Deer was killed at this location (37.6, -77.5)", run.Screen);
            // Dropping the coordinates writes them, comma-joined, into the location answer.
            Assert.Contains(": 37.6,-77.5", run.Do("tap Drop GPS Coordinates"));
        }

        /// <summary>
        /// Entry 2 gets 30, which the form rejects as the number in party until a test types 3
        /// there; the species picker ends on Deer so no other-species field is shown yet.
        /// </summary>
        static void FillCheckIn(AppRun run) =>
            run.Do("tap Hunt Check-In", "tap Continue", "pick 1 Jane", "type 1 Jane", "type 2 30", "type 3 12", "type 4 20", "type 5 2030",
                "pick 2 Deer", "pick 3 Henrico", "pick 4 No");

        [Fact]
        public void CheckInFormIsSentAndCheckedOut()
        {
            using var run = Licensed();
            FillCheckIn(run);
            Assert.DoesNotContain("Other species", run.Screen);
            // Choosing Other at picker 2 adds the Other species field.
            Assert.Contains("Other species", run.Do("pick 2 Other"));
            Assert.Contains("dialog: Number in party", run.Do("tap Save and Submit"));
            // With the party count fixed, validation moves on to the newly shown required field.
            Assert.Contains("dialog: Other species Required", run.Do("tap OK", "type 2 3", "tap Save and Submit"));
            Assert.Contains("dialog: Hunt Check-In Sent", run.Do("tap OK", "type 6 Squirrel", "tap Save and Submit"));
            Assert.Contains("[Check Out]", run.Do("tap OK", "tap Hunting Info", "tap Check-In History"));
            // Checking out and confirming with Yes must leave no dialog and remove the Check Out
            // button from the row.
            run.Do("tap Check Out", "tap Yes");
            Assert.DoesNotContain("dialog:", run.Screen);
            Assert.DoesNotContain("[Check Out]", run.Screen);
        }

        [Fact]
        public void ALicenceLookupWithoutADateOfBirthIsStopped()
        {
            using var run = new AppRun("TalteDor");
            // Only a last name is typed, so the lookup is stopped before any request on the
            // missing date of birth.
            run.Do("tap Continue as Guest", "tap My Licenses", "tap Add Another License", "type 4 Sample");
            Assert.Contains("dialog: Date of Birth Required", run.Do("tap Save and Submit"));
        }

        [Fact]
        public void CheckInSavedOfflineIsSentFromItsHistory()
        {
            using var run = Licensed();
            FillCheckIn(run);
            // Going offline only after the form is filled makes the send fail and the check-in is
            // saved locally.
            Assert.Contains("dialog: No Web Connection", run.Do("offline", "type 2 3", "tap Save and Submit"));
            Assert.Contains("** NOT SENT **", run.Do("tap OK", "tap Hunting Info", "tap Check-In History"));
            // Back online, Refresh in the check-in history sends the saved entry, and its row then
            // shows a confirmation number.
            Assert.Contains("Conf Number | F100001", run.Do("online", "tap Refresh"));
        }

        [Fact]
        public void ViolationIsReportedByPhoneAndMail()
        {
            using var run = Licensed();
            run.Do("tap Report a Violation", "tap 1-800-555-0199");
            // The dialed number needs a Yes before it is handed out to the phone as a tel link.
            Assert.Contains("handed out: open tel:15555550100", run.Do("tap Yes"));
            Assert.Contains("handed out: open mailto:violations@agency.example", run.Do("tap report@wildlife-agency.example"));
        }

        [Fact]
        public void TagTestPageListsEveryTagAndOpensTheReport()
        {
            using var run = Licensed();
            // The Tag Test page lists every tag, notched ones included, and selecting one opens
            // the harvest report.
            run.Do("drawer", "tap Tag Test");
            Assert.Contains("Bear | Bear Tag", run.Screen);
            Assert.Contains("Deer Tag 2 | Notched", run.Screen);
            Assert.Contains("== Report a Harvest", run.Do("select Deer Tag 1"));
        }
        [Fact]
        public void HarvestValidationStopsAtEachMissingOrWrongAnswer()
        {
            using var run = Licensed();
            // Last year's date is typed first, then each Save stops at the next missing or wrong
            // answer in form order, and each step fixes only that one.
            run.Do("tap Harvest Tags", "select Deer Tag 1", "type 4 " + (System.DateTime.Now.Year - 1));
            Assert.Contains("dialog: Harvest Date Too Old", Save(run));
            run.Do("tap OK", "type 4 " + System.DateTime.Now.Year);
            Assert.Contains("dialog: Sex Required", Save(run));
            // 40 antler points lies outside the accepted 1 to 30 range.
            run.Do("tap OK", "pick 3 Antlered Buck", "type 5 40", "pick 4 Firearm");
            Assert.Contains("dialog: Number of antler points Invalid - Please enter a number between 1 and 30", Save(run));
            run.Do("tap OK", "type 5 8");
            Assert.Contains("dialog: Harvest County Required", Save(run));
            run.Do("tap OK", "pick 5 Warren");
            Assert.Contains("dialog: Land Type Required", Save(run));
            run.Do("tap OK", "pick 7 Wildlife Management Area");
            Assert.Contains("dialog: Wildlife Management Area Required", Save(run));
            run.Do("tap OK", "pick 8 Thompson");
            Assert.Contains("dialog: Deer Management Unit Required", Save(run));
            run.Do("tap OK", "pick 9 Northern");
            Assert.Contains("dialog: Will you bring this deer's head to a CWD sampling station? Required", Save(run));
            run.Do("tap OK", "pick 6 No");
            Assert.Contains("dialog: Game Check Sent", Save(run));
        }

        /// <summary>
        /// Resolves the game check service from the running app's Unity container, so the test
        /// reads and changes the same record objects the app holds; Application.Current is the app
        /// loaded by the activity.
        /// </summary>
        static IGameCheckService GameChecks() =>
            ((Prism.Unity.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IGameCheckService>();

        /// <summary>
        /// With 0 prior retries, a refused send shows Send Failed and counts one retry; at 3 it
        /// shows Max Number of Retries and offers to remove the record.
        /// </summary>
        [Theory]
        [InlineData(0, "dialog: Game Check Send Failed")]
        [InlineData(3, "dialog: Max Number of Retries")]
        public void UnsentHarvestTheServerRefusesIsRetriedThenMayBeRemoved(int retries, string dialog)
        {
            using var run = Licensed();
            run.Do("offline", "tap Report a Harvest", "type 1 3", "tap Lookup", "pick 4 Doe", "pick 5 Archery", "pick 6 Henrico", "pick 7 Central Piedmont");
            Save(run);
            run.Do("tap OK");
            var record = GameChecks().Records.Single();
            // Setting the customer id to 999 is what makes the server refuse the send in this
            // test.
            record.Data.CustomerId = 999;
            record.NumberOfRetries = retries;
            Assert.Contains(dialog, run.Do("online"));
            if (retries == 0)
            {
                run.Do("tap OK");
                // The record is the same object the service holds, so its retry count is read
                // directly after one failed attempt.
                Assert.Equal(1, record.NumberOfRetries);
                return;
            }
            run.Do("tap Remove Record");
            Assert.Empty(GameChecks().Records);
            // Removing the unsent record frees its tag, which shows again among the harvest tags.
            Assert.Contains("Deer Tag 3", run.Do("back", "tap Harvest Tags"));
        }

        [Fact]
        public void RefreshKeepsAnotherCustomersUnsentRecordOnce()
        {
            using var run = Licensed();
            run.Do("offline", "tap Report a Harvest", "type 1 3", "tap Lookup", "pick 4 Doe", "pick 5 Archery", "pick 6 Henrico", "pick 7 Central Piedmont");
            Save(run);
            run.Do("tap OK");
            var service = GameChecks();
            // The stored record is moved to another customer, so sending it fails.
            service.Records.Single().Data.CustomerId = 100002;
            Assert.Contains("dialog: Game Check Send Failed", run.Do("online"));
            run.Do("tap OK");
            // Refresh reloads records from the server; exactly one unsent record and one copy of
            // the server's record must remain, so merging neither drops nor duplicates the local
            // one.
            Assert.True(service.Refresh().Result);
            Assert.Single(service.Records, r => !r.Sent);
            Assert.Single(service.Records, r => r.ConfirmationNumber == "GC5001");
        }
    }
}
