/*
 * Adds a flag for whether revocations exist to BaseLicenseObject.
 */
namespace SyteTra.Core.Models
{
    public class CustomerRevocation : BaseLicenseObject
    {
        public bool HasRevocations { get; set; }
    }
}
