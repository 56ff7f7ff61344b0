/*
 * Keeps a local copy of a harvest tag, keyed by a customer id string and marked with a Pending
 * flag. The constructor and later refreshes copy fields from an online tag through
 * UpdateFromOnlineTag, which clears Pending once a confirmation number is present.
 */
using System;
using Realms;

namespace SyteTra.Core.Models
{
    public class StoredHarvestTag : HarvestTag
    {
        public String CustomerId { get; set; }
        public Boolean Pending { get; set; }

        public StoredHarvestTag()
        {

        }

        public StoredHarvestTag(string customerId, HarvestTag tag)
        {
            this.CustomerId = customerId;
            this.UpdateFromOnlineTag(tag);
        }

        /// <summary>
        /// Copies only the listed fields. Others, such as FormId, FormResponseId, LicenseNumber and
        /// the date strings, keep their current values.
        /// </summary>
        public void UpdateFromOnlineTag(HarvestTag tag)
        {
            this.ConfigurationId = tag.ConfigurationId;
            this.ConfirmationNumber = tag.ConfirmationNumber;
            this.Description = tag.Description;
            this.HarvestRecordId = tag.HarvestRecordId;
            this.Id = tag.Id;
            this.LicenseTypeId = tag.LicenseTypeId;
            this.Notched = tag.Notched;
            this.NotchedBy = tag.NotchedBy;
            this.NotchedDate = tag.NotchedDate;
            this.OrderId = tag.OrderId;
            this.OrderItemId = tag.OrderItemId;
            this.SpeciesId = tag.SpeciesId;
            this.SpeciesDescription = tag.SpeciesDescription;
            this.StartDate = tag.StartDate;
            this.ExpirationDate = tag.ExpirationDate;
            this.StartDate2 = tag.StartDate2;
            this.ExpireDate2 = tag.ExpireDate2;
            this.IsInvalidated = tag.IsInvalidated;
            this.IsExpired = tag.IsExpired;
            this.BonusDescription = tag.BonusDescription;
            this.TagNumber = tag.TagNumber;

            // Pending is only ever cleared here, never set, so in the constructor, where Pending
            // starts false, this has no effect.
            if (this.Pending && !string.IsNullOrWhiteSpace(ConfirmationNumber))
                Pending = false;
        }
    }
}
