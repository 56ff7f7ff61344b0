using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    /// <summary>
    /// This represents the display message that will display to the hunter
    /// When a County is selected which is affected by CWD.  
    /// </summary>
    public class CWDCountyCheck
    {
        public bool CheckRequired { get; set; }
        public bool StopGameCheck { get; set; }
        public string AlertTitle { get; set; }
        public string AlertMessage { get; set; }
        public string WarningTitle { get; set; }
        public string WarningMessage { get; set; }      
        /// <summary>
        /// Null unless assigned; each entry carries its own list of date ranges.
        /// </summary>
        public List<CWDCounties> CWDCounties { get; set; }

    }

    public class CWDCounties
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<DateRanges> DateRanges { get; set; }
    }

    public class DateRanges
    {
        /// <summary>
        /// Stored as strings, the same shape as Dates, and not parsed here.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }

}
