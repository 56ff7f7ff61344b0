using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Practices.Unity;
using SyteTra.Core;
using SyteTra.Core.Interfaces;
using Xunit;

namespace SyteTra.Tests
{
    /// <summary>Licence, permit, account, barcode, search, mentor and biometric jobs.</summary>
    [Collection("Phone")]
    public class LicenceJobTests
    {
        /// <summary>
        /// Each customer is written as date of birth, then surname, so that Lookup can split it
        /// into the form fields.
        /// </summary>
        const string Jane = "1988-05-01 Sample";
        const string John = "1975-11-12 Public";

        /// <summary>
        /// Only TalteDor opens on a welcome page that needs the guest tap; for any other app, no
        /// tap is sent.
        /// </summary>
        static AppRun Start(string app = "TalteDor")
        {
            var run = new AppRun(app);
            if (app == "TalteDor")
                run.Do("tap Continue as Guest");
            return run;
        }

        static string Lookup(AppRun run, string dobAndName)
        {
            // Splitting on '-' and ' ' turns "1988-05-01 Sample" into 1988, 05, 01 and Sample, so
            // field 1 gets the month 05, field 2 the day 01, field 3 the year 1988 and field 4 the
            // surname.
            var d = dobAndName.Split('-', ' ');
            return run.Do("tap My Licenses", "tap Add Another License", "type 1 " + d[1], "type 2 " + d[2], "type 3 " + d[0], "type 4 " + d[3], "tap Save and Submit");
        }

        /// <summary>Answers open dialogs ("No" where offered, else the first button); returns every screen seen.</summary>
        static string Dismiss(AppRun run, StringBuilder seen = null)
        {
            // With no builder passed in, the record starts from the screen that is showing now.
            seen ??= new StringBuilder(run.Screen);
            // The cap of 8 rounds stops a dialog that keeps coming back from looping forever.
            for (var i = 0; i < 8 && run.Screen.Contains("\ndialog: "); i++)
            {
                // Only the text from the last dialog marker onward is searched, so only the newest
                // dialog's bracketed buttons count; for example, "[Yes] [No]" yields Yes and No,
                // and No is tapped.
                var buttons = Regex.Matches(run.Screen.Substring(run.Screen.LastIndexOf("\ndialog: ")), @"\[([^\]]+)\]").Select(m => m.Groups[1].Value.Trim()).ToList();
                seen.AppendLine(run.Do("tap " + (buttons.Contains("No") ? "No" : buttons[0])));
            }
            return seen.ToString();
        }

        /// <summary>Looks a customer up, picks the account, saves it with the label; returns every screen seen.</summary>
        static string Add(AppRun run, string dobAndName, string pick = null, string label = null)
        {
            // The lookup screen comes first in the record, so the account choices it offered can
            // still be checked in the result.
            var seen = new StringBuilder(Lookup(run, dobAndName));
            if (pick != null)
                seen.AppendLine(run.Do("tap " + pick));
            Dismiss(run, seen);
            // The label is typed only after the dialogs are answered, because while a dialog is
            // open the tap would go to it instead.
            if (label != null)
                run.Do("type 1 " + label);
            // Save is tapped only if the Add License page is still showing, since a dialog answer
            // may already have left it.
            if (run.Screen.Contains("== Add License"))
                seen.AppendLine(run.Do("tap Save"));
            // A second pass catches the dialogs that appear after saving, such as the permit and
            // hard-card notices.
            return Dismiss(run, seen);
        }

        /// <summary>
        /// The tests index the root as an array, one element for each stored account.
        /// </summary>
        static JsonElement Stored() =>
            JsonDocument.Parse(File.ReadAllText(Path.Combine(PhoneState.Phone.DataFolder, "licenseData.json"))).RootElement;

        [Fact]
        public void LookUpAndAddALicence()
        {
            using var run = Start();
            // Jane's lookup offers two accounts, and this test saves the Ind one.
            Assert.Contains("[Jane Sample Ind] [Jane Sample Non-Ind]", Lookup(run, Jane));
            var screens = new StringBuilder(run.Do("tap Jane Sample Ind", "type 1 Jane Hunting", "tap Save"));
            Assert.Contains("[Jane Hunting]", Dismiss(run, screens));
            // The chosen account's customerId is stored as the string "100001".
            Assert.Equal("100001", Stored()[0].GetProperty("customerId").GetString());
        }

        [Fact]
        public void LookupWithoutMatchOrOffline()
        {
            using var run = Start();
            Assert.Contains("No Match Found - No customer matches", Lookup(run, "1988-05-01 Nobody"));
            // Two backs leave the no-match page for the licence list; offline, Add Another License
            // then gives the connection notice, and the next assert checks that the search form
            // never opened.
            Assert.Contains("Sorry, this feature requires an internet connection.", run.Do("back", "back", "offline", "tap Add Another License"));
            Assert.DoesNotContain("== Find My License", run.Screen);
        }

        [Fact]
        public void StoredLicencesShowOffline()
        {
            using var run = Start();
            Add(run, Jane, "Jane Sample Ind", "Jane Hunting");
            Assert.Contains("[Jane Hunting]", run.Do("offline", "back", "tap My Licenses"));
        }

        [Fact]
        public void ViewRenameOfflineCopyAndDelete()
        {
            using var run = Start();
            Add(run, Jane, "Jane Sample Ind", "Jane Hunting");
            var view = run.Do("tap Jane Hunting");
            Assert.Contains("Annual Hunting License", view);
            Assert.DoesNotContain("Saltwater Fishing License", view);   // expired 35 days ago
            Assert.Contains("[Jane Main]", run.Do("tap Options", "tap Change License Name", "type 1 Jane Main", "tap Save", "back"));
            // Offline, the licence opens from the saved copy, with a notice that is cleared by OK.
            Assert.Contains("This license list is saved from your last load", run.Do("offline", "tap Jane Main"));
            // Delete goes back online first, then confirms with Yes.
            Assert.DoesNotContain("[Jane Main]", run.Do("tap OK", "online", "tap Options", "tap Delete", "tap Yes"));
        }

        [Theory]
        [InlineData("TalteDor", Jane, "Jane Sample Ind", "Jane Sample", "100001, Jane Sample")]
        [InlineData("CyroRex", John, null, "John Public", "CR:5MDNzgDNxYTM")]   // EncryptBarcode with "CR:{0}"
        public void QrCodeOfALicence(string app, string customer, string pick, string label, string value)
        {
            // TalteDor's QR value is the plain "customerId, name", while CyroRex's is encrypted.
            using var run = Start(app);
            Add(run, customer, pick);
            run.Do("tap " + label);
            // Opening a saved licence can raise dialogs, which must be cleared before the Options
            // menu can be reached.
            Dismiss(run);
            Assert.Contains("barcode: " + value, run.Do("tap Options", "tap Show QR Code"));
        }

        /// <summary>
        /// Four cases: no licence shows the purchase offer, a Non-Ind account asks for a profile
        /// sync, an all-expired customer gets the expiry notice, and an Ind account shows the card
        /// itself.
        /// </summary>
        [Theory]
        [InlineData(null, null, "Purchase Now")]
        [InlineData(Jane, "Jane Sample Non-Ind", "Click Sync Profile to add a profile with a hard card")]
        [InlineData("1960-02-29 Lapsed", null, "All licenses have expired for the following person:\n\nPat Lapsed")]
        [InlineData(Jane, "Jane Sample Ind", "CID: 100001 F DOB: 05/01/1988")]
        public void HardCardGateThenCards(string customer, string pick, string shown)
        {
            using var run = Start();
            if (customer != null)
                Add(run, customer, pick);
            // Carriage returns are removed so that the multi-line expected text matches with bare
            // \n line ends.
            Assert.Contains(shown, run.Do("tap icon_hard_card").Replace("\r", ""));
            // Cancel stays on the Hard Card page exactly when a card was shown, that is, when the
            // expected text starts with "CID".
            Assert.Equal(shown.StartsWith("CID"), run.Do("tap Cancel").Contains("== Hard Card"));
        }

        [Theory]
        [InlineData(John, null, 1)]
        [InlineData(Jane, "Jane Sample Ind", 1)]
        [InlineData(Jane, "Jane Sample Non-Ind", 2)]
        public void SameCustomerIsStoredOnce(string customer, string secondPick, int stored)
        {
            using var run = Start();
            // The first save of Jane always takes Ind, so the second Add compares the same account
            // (one stored) against the other account (two stored).
            Add(run, customer, customer == Jane ? "Jane Sample Ind" : null);
            Add(run, customer, secondPick);
            Assert.Equal(stored, Stored().GetArrayLength());
        }

        [Theory]
        [InlineData(John, null, true)]
        [InlineData(Jane, "Jane Sample Ind", false)]
        public void ProhibitedPermitsAndHardCardInProcessAreNoticed(string customer, string pick, bool noticed)
        {
            using var run = Start();
            // Add returns every screen it passed, including the dialogs it dismissed, so the
            // notices are found even after being answered.
            var screens = Add(run, customer, pick);
            Assert.Equal(noticed, screens.Contains("Some of your permits do not qualify to be saved"));
            Assert.Equal(noticed, screens.Contains("still in the process of processing your hard card"));
        }

        [Fact]
        public void AccountPageAndPermits()
        {
            using var run = Start();
            Add(run, Jane, "Jane Sample Ind", "Jane Hunting");
            // The account page lists the saved label.
            Assert.Contains("[Jane Hunting]", run.Do("drawer", "select My Account"));
            // Each select goes one level deeper: customer, permit, then hunt unit, which ends on a
            // web page.
            Assert.Contains("- Jane Sample", run.Do("tap Limited Entry"));
            Assert.Contains("- Elk Quota Hunt", run.Do("select Jane Sample"));
            Assert.Contains("- Unit 12 - Buchanan County", run.Do("select Elk Quota Hunt"));
            Assert.Contains("web: html page", run.Do("select Unit 12"));
            Assert.DoesNotContain("Unit 12", run.Do("tap Options", "tap Delete", "tap Yes"));
        }

        [Theory]
        [InlineData("100002, John Public", true)]
        [InlineData("100001, Jane Sample", false)]
        public void ScanALicenceThenHistory(string code, bool revoked)
        {
            using var run = Start();
            // The Law Enforcement entry puts up a notice that needs OK before its menu can be
            // used.
            run.Do("drawer", "select Law Enforcement", "tap OK", "select Scan a License");
            // The scanned text has the form "id, name"; Split(',')[0] takes the id, such as
            // "100002".
            var details = run.Do("scan " + code);
            Assert.Contains("Customer ID: " + code.Split(',')[0], details);
            Assert.Equal(revoked, details.Contains("This Customer Has Revocations!"));
            Assert.Contains("Customer ID: " + code.Split(',')[0], run.Do("back", "select Scan History"));
        }

        [Fact]
        public void SearchTheSyncedCustomerDatabase()
        {
            using var run = Start();
            // Field 3 takes the surname; "Sample" finds 100001 and 100004 but not 100002, whose
            // surname is Public.
            var found = run.Do("drawer", "select Law Enforcement", "tap OK", "select Search Customers", "type 3 Sample", "tap SEARCH");
            Assert.Contains("Customer ID: 100001", found);
            Assert.Contains("Customer ID: 100004", found);
            Assert.DoesNotContain("Customer ID: 100002", found);
            // Details show the name in upper case.
            Assert.Contains("Customer Name: JANE SAMPLE", run.Do("select 100001"));
        }

        [Fact]
        public void EmailAMentorNearBy()
        {
            using var run = Start();
            // The mentor appears as a map pin, and its email action is handed out to the phone as
            // a mailto link.
            Assert.Contains("pin: Sam Carter", run.Do("tap Hunting Info", "select Find a Mentor"));
            Assert.Contains("handed out: open mailto:sam.carter@example.org", run.Do("pin Sam Carter", "tap Email Mentor"));
        }

        [Fact]
        public void BiometricTokenThenPurchaseLogin()
        {
            using var run = Start();
            Lookup(run, Jane);
            // The taps answer, in a fixed order, the dialogs that follow Save; then Buy a License
            // is reached from the licence list.
            run.Do("tap Jane Sample Ind", "tap Save", "tap Yes", "tap Okay", "tap Yes", "back", "tap Buy a License");
            var page = run.Do("tap OK");
            // The purchase page must carry a 32-digit hex session and the saved customer's cid.
            Assert.Matches("CustomerLookup.aspx\\?session=[0-9a-f]{32}&.*cid=100001", page);
        }

        [Fact]
        public void SyncWithoutAReplyIsNoSync()
        {
            using var run = Start();
            Add(run, Jane, "Jane Sample Ind");
            // The licence-data address is pointed at a server path that gives no reply, so the
            // sync comes back null instead of throwing.
            CoreApp.Container.Resolve<IConfigService>().Config.Urls["LICENSEDATAURL"] = AppRun.ServerUrl + "/mobile/v3/NOREPLY";
            var licences = CoreApp.Container.Resolve<ILicenseService>();
            Assert.Null(licences.SyncLicense(licences.GetExistingLicenses().Result[0]).Result);
        }

        [Fact]
        public void MergedCustomerTakesTheNewId()
        {
            using var run = Start();
            Add(run, Jane, "Jane Sample Ind");
            // The merge is from the old id to the new one, and the stored account must then carry
            // the new id.
            CoreApp.Container.Resolve<ILicenseService>().UpdateMergedCustomer(100001, 100002).Wait();
            Assert.Equal("100002", Stored()[0].GetProperty("customerId").GetString());
        }
    }
}
