using System;
using System.IO;
using System.Linq;
using SyteTra.Core;
using SyteTra.Core.ViewModels;
using Xunit;

namespace SyteTra.Tests
{
    [Collection("Phone")]
    public class ShellJobTests
    {
        /// <summary>
        /// The tests type the secret code right after these nine taps on Version, so the taps are
        /// what open its prompt.
        /// </summary>
        private static readonly string[] NineTaps = Enumerable.Repeat("tap Version", 9).ToArray();

        /// <summary>The code of the day as the drawer computes it: month * 2, then day * 2, two digits each.</summary>
        private static string CodeOfTheDay => $"{DateTime.Now.Month * 2:00}{DateTime.Now.Day * 2:00}";

        private static AppRun AtHome(string app = "TalteDor")
        {
            var run = new AppRun(app);
            if (app == "TalteDor")
                run.Do("tap Continue as Guest");
            return run;
        }

        /// <summary>Serves the app's own config with one text replaced (Prod, or Test).</summary>
        private static void ServeChangedConfig(string app, string from, string to, string mode = "Prod")
        {
            // Climbs up from the test binary's folder until it finds the folder that holds
            // SyteTra.sln, where the app folders sit.
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SyteTra.sln")))
                dir = Path.GetDirectoryName(dir);
            // Any app name other than TalteDor reads its config from the CyroRex folder.
            var folder = app == "TalteDor" ? "TalteDor" : "CyroRex";
            var json = File.ReadAllText(Path.Combine(dir, folder, "src", "Data", app + ".json"));
            // This check makes sure the replacement really changes the served config, so a test
            // cannot pass on an unchanged one.
            Assert.Contains(from, json);
            AppRun.PostToServer("/admin/config/" + app + "/" + mode, json.Replace(from, to));
        }

        private static MainMasterDetailViewModel Drawer =>
            (MainMasterDetailViewModel)Xamarin.Forms.Application.Current.MainPage.BindingContext;

        [Theory]
        [InlineData("TalteDor", "Report a Violation")]
        [InlineData("CyroRex", "Marine Forecast")]
        public void HomeShowsLogoTilesTabBarAndTheAppsDrawerLogo(string app, string tile)
        {
            using var run = AtHome(app);
            Assert.Contains("== " + app, run.Screen);
            // The home logo is shown as an image loaded from a stream.
            Assert.Contains("[image#1: stream]", run.Screen);
            Assert.Contains("\"" + tile + "\"", run.Screen);
            Assert.Contains("\"Licenses\"", run.Screen);
            // The drawer logo is the resource name built from the app name plus ".Resources.icon".
            Assert.Equal(app + ".Resources.icon", Drawer.DrawerLogoImage);
        }

        [Fact]
        public void DashboardTilesOpenTheirPageOrRunTheirAction()
        {
            using var run = AtHome();
            // This tile opens a web page, while Sun & Moon below opens an app page.
            Assert.Contains("web: http://127.0.0.1:5080/GAMECHECKURL", run.Do("tap Report a Harvest"));
            Assert.Contains("== TalteDor", run.Do("back"));
            Assert.Contains("== Sunrise/Sunset", run.Do("tap Sun & Moon"));
        }

        [Fact]
        public void HunterReportsTileNeedsAConnection()
        {
            using var run = AtHome("CyroRex");
            Assert.Contains("This feature is not available offline", run.Do("offline", "tap Hunter Reports"));
        }

        [Fact]
        public void DrawerItemsReplaceTheDetailAndHomeGoesToTheFirstTab()
        {
            using var run = AtHome();
            Assert.Contains("== My Licenses", run.Do("drawer", "select My Licenses"));
            Assert.Contains("== TalteDor", run.Do("drawer", "select Home"));
            Assert.Equal(0, CoreApp.CurrentTab);
        }

        [Fact]
        public void TabsShowTheirPageAndMarkTheActiveTab()
        {
            using var run = AtHome();
            Assert.Contains("web: http://127.0.0.1:5080/HUNTING_REGULATIONS", run.Do("tap Regulations"));
            // Regulations is the tab at index 2, and Home is at 0.
            Assert.Equal(2, CoreApp.CurrentTab);
            Assert.Contains("== TalteDor", run.Do("tap Home"));
            Assert.Equal(0, CoreApp.CurrentTab);
        }

        [Fact]
        public void SyncAppDataShowsTheConfigTheServerNowServes()
        {
            using var run = AtHome();
            ServeChangedConfig("TalteDor", "Report a Violation", "Report a Poacher");
            // Sync App Data fetches the config the server now serves, and the dashboard redraws
            // with the swapped tile title.
            var screen = run.Do("drawer", "tap Sync App Data");
            Assert.DoesNotContain("Download Failed", screen);
            Assert.Contains("\"Report a Poacher\"", screen);
        }

        [Fact]
        public void APullOnTheDrawerListBringsTheServedConfigAtOnce()
        {
            using var run = AtHome();
            ServeChangedConfig("TalteDor", "Report a Violation", "Report a Poacher");
            Assert.Contains("\"Report a Poacher\"", run.Do("drawer", "pull"));
        }

        [Fact]
        public void AHomeVisitWithTheServerUnreachableLeavesTheHourlyCheckToTryAgain()
        {
            using var run = AtHome();
            // Moving the last check two hours back makes the hourly config check due on the next
            // home visit.
            var old = DateTime.UtcNow.AddHours(-2);
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("LastConfigCheck", old);
            AppRun.StopServer();
            run.Do("drawer", "select Home");
            // With the server stopped, the failed check must leave the timestamp untouched, so the
            // check stays due.
            Assert.Equal(old, Plugin.Settings.CrossSettings.Current.GetValueOrDefault("LastConfigCheck", DateTime.MinValue));
            // Posting through ServerUrl starts the server again, seeded anew, before the changed
            // config is served; the next home visit then fetches it.
            ServeChangedConfig("TalteDor", "Report a Violation", "Report a Poacher");
            Assert.Contains("\"Report a Poacher\"", run.Do("drawer", "select Home"));
        }

        [Fact]
        public void TheWelcomePagesSecretCodeBringsTheTestConfig()
        {
            // This run skips the guest tap, so the nine taps and the code go to the welcome page.
            using var run = new AppRun("TalteDor");
            ServeChangedConfig("TalteDor", "Report a Violation", "Test Tile", "Test");
            run.Do(NineTaps);
            // The code is the month doubled, then the day doubled, two digits each; on 14 March it
            // is 06 then 28, giving "0628".
            run.Do("type Secret Code " + CodeOfTheDay, "tap GO");
            var screen = run.Do("tap Continue as Guest");
            Assert.Contains("** TEST MODE **", screen);
            Assert.Contains("\"Test Tile\"", screen);
        }

        [Fact]
        public void NineTapsAndTheCodeOfTheDaySwitchToTestModeAndNineMoreBack()
        {
            using var run = AtHome();
            // Mode "Test" serves the changed config as the test config, so the test tile shows
            // only once test mode is on.
            ServeChangedConfig("TalteDor", "Report a Violation", "Test Tile", "Test");
            run.Do("drawer");
            run.Do(NineTaps);
            var screen = run.Do("type Secret Code " + CodeOfTheDay, "tap GO");
            Assert.Contains("** TEST MODE **", screen);
            Assert.Contains("\"Test Tile\"", screen);
            run.Do("drawer");
            // Nine more taps switch back to the normal config without asking for a code.
            screen = run.Do(NineTaps);
            Assert.DoesNotContain("** TEST MODE **", screen);
            Assert.Contains("\"Report a Violation\"", screen);
        }

        [Theory]
        [InlineData("0000")]
        [InlineData(null)]
        public void TestModeStaysOffWithAWrongCodeOrOffline(string code)
        {
            using var run = AtHome();
            run.Do("drawer");
            // A null code stands for the offline case, where the nine taps are refused before any
            // code can be typed.
            if (code == null)
                run.Do("offline");
            var screen = run.Do(NineTaps);
            if (code == null)
                Assert.Contains("Unable to switch modes without internet access", screen);
            else
                screen = run.Do("type Secret Code " + code, "tap GO");
            Assert.DoesNotContain("** TEST MODE **", screen);
            // Either way, the drawer must no longer be waiting for a code.
            Assert.False(Drawer.GettingSecretCode);
        }

        [Fact]
        public void WelcomeSyncOpensTheFirstDashboardPage()
        {
            using var run = new AppRun("TalteDor");
            Assert.Contains("== My Licenses", run.Do("tap Sync profiles/licenses"));
        }

        [Fact]
        public void RequiredUpdateOpensTheStoreLink()
        {
            using var run = AtHome();
            // A config that says it is not the latest version makes the next home visit show
            // Update Now, and its link is handed out to the phone.
            ServeChangedConfig("TalteDor", "\"IsLatestVersion\": true", "\"IsLatestVersion\": false");
            var screen = run.Do("drawer", "tap Sync App Data", "select Home");
            Assert.Contains("[Update Now]", screen);
            Assert.Contains("handed out: open https://play.google.com/", run.Do("tap Update Now"));
        }

        [Fact]
        public void SystemBackOntoHomeRunsHomesChecksAgain()
        {
            using var run = AtHome();
            ServeChangedConfig("TalteDor", "\"IsLatestVersion\": true", "\"IsLatestVersion\": false");
            run.Do("drawer", "tap Sync App Data", "select Home");
            // Going back onto Home re-runs the home checks, so the update prompt shows again.
            Assert.Contains("[Update Now]", run.Do("back"));
        }

        [Theory]
        [InlineData("taltedor://license?cid=100002")]
        [InlineData("taltedor://license?oid=5002", "tap Yes")]
        public void ALinkFromOutsideTheAppOpensItsCustomersLicenceAdd(string link, string answer = "")
        {
            using var run = AtHome();
            // An oid link asks a question first, which Yes answers; a cid link goes straight to
            // the form.
            var screen = run.Do("open " + link, answer);
            Assert.Contains("== Add License", screen);
            Assert.Contains("<License Name>: John Public", screen);
        }

        [Fact]
        public void AnAppStartedByALinkOpensItsCustomersLicenceAdd()
        {
            // The link is given when the app starts, so the first screen is already the licence
            // form.
            using var run = new AppRun("CyroRex", link: "cyrorex://license?cid=100001");
            Assert.Contains("== Add License", run.Screen);
            Assert.Contains("<License Name>: Jane Sample", run.Screen);
        }

        [Fact]
        public void MaintenanceWindowShowsOnTheHomeVisit()
        {
            using var run = AtHome();
            ServeChangedConfig("TalteDor", "\"ShowMaintenanceWindow\": false", "\"ShowMaintenanceWindow\": true");
            var screen = run.Do("drawer", "tap Sync App Data", "select Home");
            Assert.Contains("We're undergoing a bit of scheduled maintenance.", screen);
        }

        [Fact]
        public void AnOpenedNotificationAddsTheLicenceAndTheNextHomeVisitRegistersIt()
        {
            using var run = AtHome();
            // The action here is lower case, while later tests send ADDLICENSE; both go on to the
            // licence form.
            var screen = run.Do("push {\"title\":\"New licence\",\"body\":\"Add it now\",\"action\":\"addlicense\",\"customer\":\"100001\"}");
            Assert.Contains("dialog: New licence - Add it now", screen);
            Assert.Contains("entry#1 <License Name>: Jane Sample", run.Do("tap OK"));
            // After Save, each prompt is answered in a fixed order; the next home visit then
            // registers the licence's reminder.
            run.Do("tap Save", "tap No", "tap Okay", "tap No", "drawer", "select Home");
            var licences = File.ReadAllText(Path.Combine(PhoneState.Phone.DataFolder, "licenseData.json"));
            Assert.Contains("\"ReminderRegistered\":true", licences);
        }

        [Fact]
        public void AFormSavedOfflineIsSentWhenThePhoneComesBackOnline()
        {
            using var run = AtHome();
            run.Do("push {\"body\":\"Add\",\"action\":\"ADDLICENSE\",\"customer\":\"100001\"}", "tap OK", "tap Save", "tap No", "tap Okay", "tap No", "drawer", "select Home");
            // The check-in form is filled in while offline, so submitting it stores it unsent.
            run.Do("offline", "tap Hunt Check-In", "tap Continue", "tap Continue", "pick 1 Jane", "type 1 Jane", "type 2 2", "type 3 12", "type 4 30", "type 5 2026",
                "pick 2 Deer", "pick 3 Accomack", "pick 4 No");
            Assert.Contains("will be sent when you are back online", run.Do("tap Save and Submit"));
            var forms = Path.Combine(PhoneState.Phone.DataFolder, "forms.json");
            Assert.Contains("\"Sent\":false", File.ReadAllText(forms));
            run.Do("tap OK", "online");
            // Coming back online sends the stored form and sets its Sent flag.
            Assert.Contains("\"Sent\":true", File.ReadAllText(forms));
        }

        /// <summary>
        /// A title without a body gives no dialog, an unknown action only shows the body, and an
        /// "aps.alert.body" value takes the place of "body".
        /// </summary>
        [Theory]
        [InlineData("{\"title\":\"T\",\"action\":\"ADDLICENSE\",\"customer\":\"100001\"}", null)]
        [InlineData("{\"body\":\"plain\",\"action\":\"NOSUCH\"}", "dialog: Notification Received - plain")]
        [InlineData("{\"body\":\"plain\",\"aps.alert.body\":\"apple\"}", "dialog: Notification Received - apple")]
        public void NotificationsWithoutTextAreIgnoredAndUnknownActionsOnlyAlert(string data, string dialog)
        {
            using var run = AtHome();
            var screen = run.Do("push " + data);
            if (dialog == null)
                Assert.DoesNotContain("dialog:", screen);
            else
                Assert.Contains(dialog, screen);
            // Afterwards, OK leaves the app on its home page.
            Assert.Contains("== TalteDor", run.Do("tap OK"));
        }

        [Fact]
        public void TheStartedAppLogsToAppCenter()
        {
            using var run = AtHome();
            var log = File.ReadAllText(Path.Combine(PhoneState.Phone.DataFolder, "appcenter.log"));
            // Starting the app records the home page's creation as an App Center event.
            Assert.Contains("event\tHomePage Create (Track)", log);
        }
    }
}
