/*
 * Holds a county's numeric id, display name, default land type ids and an integer aId.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    public class County
    {
        public int Id { set; get; }

        public string Name { set; get; }

        public List<int> DefaultLandTypes
        {
            get; set;
        }

        public int aId
        {
            set; get;
        }
    }
}
