/*
 * Declares a single read-write MapConfig property.
 */
using SyteTra.Core.Models;

namespace SyteTra.Core.Interfaces
{
	public interface ITidesService
	{
		MapConfig Config { get; set; }
    }
}
