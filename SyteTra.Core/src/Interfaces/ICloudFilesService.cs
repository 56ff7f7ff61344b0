/*
 * Tracks the last config update time and fetches updated config, optionally forced.
 */
using System;
using System.Threading.Tasks;

namespace SyteTra.Core.Interfaces
{
	public interface ICloudFilesService
	{
		DateTime LastConfigUpdate { get; set; }

		Task<Config> GetUpdatedConfig(bool testMode, bool force = false);
    }
}
