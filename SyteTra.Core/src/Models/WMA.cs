/*
 * Pairs a numeric WMAID with its display name.
 */
namespace SyteTra.Core.Models
{
    public class WMA
    {
        public int WMAID { get; set; }
        public string WMAName { get; set; }
    }
}
