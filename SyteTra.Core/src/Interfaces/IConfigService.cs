/*
 * Holds the current Config and a test-mode flag. It declares checking for, fetching, reading local
 * or current, and applying configuration; UpdateConfiguration reports success as a bool.
 */
using System.Threading.Tasks;

namespace SyteTra.Core.Interfaces
{
    public interface IConfigService
    {
        bool TestMode { get; set; }

        Config Config { get; set; }

        Task CheckForUpdatedConfig();

        Task<Config> GetConfigUpdate(bool testMode, bool force = false);

        Config GetLocalConfiguration();

        Config GetCurrentConfiguration();

        bool UpdateConfiguration(Config config);
    }
}
