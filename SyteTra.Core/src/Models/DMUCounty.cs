/*
 * Each instance links one DMUID to one county code.
 */
namespace SyteTra.Core.Models
{
    public class DMUCounty
    {
        public int DMUID { get; set; }
        public int CountyCode { get; set; }
    }
}
