/*
 * Plain data holder extending BaseLicenseObject: customer id, found flag, raw license bytes, and
 * label and text strings, with no logic.
 */
namespace SyteTra.Core.Models
{
    // ReSharper disable once InconsistentNaming
    public class UserLicenseObject : BaseLicenseObject
    {
        public string customerId { get; set; }
        public bool licenseFound { get; set; }
        public byte[] licenseData { get; set; }
        public string licenseLabel { get; set; }
        public string licenseText { get; set; }
    }
}
