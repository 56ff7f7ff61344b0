/*
 * Links a WMAID to a county code, with its own WMACountyID.
 */
namespace SyteTra.Core.Models
{
    public class WMACounty
    {
        public int WMACountyID { get; set; }
        public int WMAID { get; set; }
        public int CountyCode { get; set; }

    }
}
