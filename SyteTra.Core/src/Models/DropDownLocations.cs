/*
 * Wraps a list of DropdownOptiontmp id and description pairs.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    public class DropDownLocations
    {       
        public List<DropdownOptiontmp> Locations { get; set; }
    }

}
