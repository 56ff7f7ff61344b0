/*
 * Plain data holders without logic: a string customer id paired with a list of entries, each entry
 * holding an integer id, first and last name, and an individual flag.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    // ReSharper disable once InconsistentNaming
    public class CustomerInformation : BaseLicenseObject
    {
        public string CustomerId { get; set; }
        public List<CustomerInfo> Customers { get; set; }
    }
    
    public class CustomerInfo
    {
        public int CustomerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsIndividual { get; set; }
    }
}
