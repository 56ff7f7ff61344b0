/*
 * Holds one latitude and longitude pair as decimal values.
 */
namespace SyteTra.Core.Models
{
    public class GameCheckHarvestLocations
    {
        public decimal Lat { get; set; }
        public decimal Long { get; set; }
    }  
}
