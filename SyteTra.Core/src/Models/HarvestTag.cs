/*
 * Carries one harvest tag's data and derives flags from it: whether it was submitted, a formatted
 * license number, whether it has expired, whether now falls inside a date window, whether it is a
 * bonus tag, and a type id. All time checks use local DateTime.Now.
 */
using System;

namespace SyteTra.Core.Models
{
    public class HarvestTag
    {
        public Int32 Id { get; set; }
        public Int32? FormId { get; set; }
        public Int32? FormResponseId { get; set; }

        /// <summary>
        /// Depends only on both ids being present, not on their values.
        /// </summary>
        public Boolean Submitted
        {
            get
            {
                return FormId.HasValue && FormResponseId.HasValue;
            }
        }

        public Int32 LicenseTypeId { get; set; }
        public String SpeciesDescription { get; set; }
        public Int32 SpeciesId { get; set; }
        public Int32 ConfigurationId { get; set; }
        public String Description { get; set; }
        public String BonusDescription { get; set; }
        public String HarvestRecordId { get; set; }
        public String NotchedBy { get; set; }
        public String LicenseDescriptionAttribute { get; set; }
        public String LicenseNumber { get; set; }

        /// <summary>
        /// Inserts at index 3, then at index 6 of the lengthened string, so "123456789" becomes
        /// "123-45-6789". A null number gives "", and a number shorter than 5 characters makes
        /// Insert throw.
        /// </summary>
        public string LicenseNumberFormatted => LicenseNumber?.Insert(3, "-")?.Insert(6, "-") ?? "";

        public DateTime? DateCompleted { get; set; }
        public string DateCompletedString { get; set; }
        public DateTime? TagDeadline { get; set; }
        public string TagDeadlineString { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime? StartDate2 { get; set; }
        public DateTime? ExpireDate2 { get; set; }

        public DateTime NotchedDate { get; set; }
        public Boolean Notched { get; set; }
        public String ConfirmationNumber { get; set; }
        public Boolean IsInvalidated { get; set; }
        public Boolean IsExpired { get; set; }

        public Int32 OrderId { get; set; }
        public Int32 OrderItemId { get; set; }
        public Int32 TagNumber { get; set; }

        public Boolean Expired
        {
            get
            {
                // MinValue counts as having no expiry. The tag is expired only when the first
                // window has passed and there is either no second window or the second has also
                // passed, so an ExpireDate2 of MinValue keeps it unexpired.
                return ExpirationDate != DateTime.MinValue && ExpirationDate < DateTime.Now
                    && (!ExpireDate2.HasValue || (ExpireDate2 != DateTime.MinValue && ExpireDate2 < DateTime.Now));
            }
        }

        public Boolean InsideDateWindow
        {
            get
            {
                // A null start makes its lifted comparison false, so that window does not count.
                // Starts are inclusive and ends exclusive: a window from day 1 to day 5 includes
                // day 1 but not day 5.
                return (StartDate <= DateTime.Now && ExpirationDate > DateTime.Now)
                    || (StartDate2 <= DateTime.Now && ExpireDate2 > DateTime.Now);
            }
        }

        public Boolean IsBonusTag
        {
            get
            {
                // Null and "" mean not a bonus tag, but whitespace counts as one.
                return BonusDescription != null && BonusDescription != "";
            }
        }

        public Int32 HarvestTagTypeId
        {
            get
            {
                // Only species 2 separates bonus tags from regular ones; any species id not listed
                // maps to Other.
                switch (SpeciesId)
                {
                    case 1:
                        return (int)HarvestTagTypes.Turkey;
                    case 2:
                        if(IsBonusTag)
                        {
                            return (int)HarvestTagTypes.BonusDeer;
                        }
                        return (int)HarvestTagTypes.WhiteTail;
                    case 5:
                        return (int)HarvestTagTypes.Bear;
                    default:
                        return (int)HarvestTagTypes.Other;
                }
            }
        }
    }
}
