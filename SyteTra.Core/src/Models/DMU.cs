/*
 * Pairs a numeric DMUID with its display name.
 */
namespace SyteTra.Core.Models
{
    public class DMU
    {
        public int DMUID { get; set; }
        public string DMUName { get; set; }
    }
}
