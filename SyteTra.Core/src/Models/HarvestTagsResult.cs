/*
 * Groups a customer id with a list of harvest tags in one result.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    public class HarvestTagsResult
    {
        public int CustomerId { get; set; }
        public List<HarvestTag> HarvestTags { get; set; }
    }
}
