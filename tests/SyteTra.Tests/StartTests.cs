/*
 * Launches apps by name through AppRun and checks the text of their first screen; the first test
 * also taps the guest button and checks the page that Do returns.
 */
using Xunit;

namespace SyteTra.Tests
{
    /// <summary>
    /// xUnit runs tests in the same Phone collection one after another, never in parallel.
    /// </summary>
    [Collection("Phone")]
    public class StartTests
    {
        [Fact]
        public void TalteDorStartsOnItsWelcomePageThenHome()
        {
            using var run = new AppRun("TalteDor");
            Assert.Contains("== Welcome", run.Screen);
            Assert.Contains("\"Sync your licenses to carry them on this phone, or continue as a guest.\"", run.Screen);
            var home = run.Do("tap Continue as Guest");
            Assert.Contains("== TalteDor", home);
            Assert.Contains("\"Report a Harvest\"", home);
            Assert.Contains("\"Regulations\"", home);
        }

        [Fact]
        public void CyroRexStartsOnItsHomePage()
        {
            using var run = new AppRun("CyroRex");
            Assert.Contains("== CyroRex", run.Screen);
        }
    }
}
