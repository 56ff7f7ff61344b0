/*
 * Plain data shapes for a customer's permits, nested three levels deep: a customer holds a list of
 * permit types, and each permit type holds a list of awarded units. The full shapes carry each
 * award's image bytes. The Mini shapes repeat the same fields without PermitImageData, so the same
 * tree can be held without the images. Each class has a read-only Name that returns its main label
 * field.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    public class CustomerPermit : BaseLicenseObject
    {
        public List<PermitInfo> Permits { get; set; }

        public bool HasProhibitedPermits { get; set; }
    }

    public class PermitInfo
    {
        public int PermitTypeId { get; set; }
        public string PermitTypeName { get; set; }
        public string PermitSeason { get; set; }

        public List<PermitAwardInfo> PermitAwards { get; set; }

        /// <summary>
        /// Returns PermitTypeName each time it is read, so it follows later changes to that
        /// property and is null whenever that property is.
        /// </summary>
        public string Name
        {
            get { return this.PermitTypeName; }
        }
    }

    public class PermitAwardInfo
    {
        public int OrderId { get; set; }
        public string PermitUnitName { get; set; }
        /// <summary>
        /// The start and end dates are kept as strings and this class never parses them, so their
        /// format is not checked here.
        /// </summary>
        public string UnitStartDate { get; set; }
        public string UnitEndDate { get; set; }
        public string UnitType { get; set; }
        /// <summary>
        /// Raw image bytes for the award; this is the only field that PermitAwardInfoMini lacks.
        /// </summary>
        public byte[] PermitImageData { get; set; }
        public string Name
        {
            get { return this.PermitUnitName; }
        }
    }

    public class StoredPermit
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }

        public List<PermitInfo> Permits { get; set; }

        public string Name
        {
            // Mirrors CustomerName, so a null name reads back as null.
            get { return this.CustomerName; }
        }
    }

    public class StoredPermitMini
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }

        public List<PermitInfoMini> Permits { get; set; }

        public string Name
        {
            get { return this.CustomerName; }
        }
    }

    public class PermitInfoMini
    {
        public int PermitTypeId { get; set; }
        public string PermitTypeName { get; set; }
        public string PermitSeason { get; set; }

        public List<PermitAwardInfoMini> PermitAwards { get; set; }

        public string Name
        {
            get { return this.PermitTypeName; }
        }
    }

    public class PermitAwardInfoMini
    {
        public int OrderId { get; set; }
        public string PermitUnitName { get; set; }
        public string UnitStartDate { get; set; }
        public string UnitEndDate { get; set; }
        public string UnitType { get; set; }
        public string Name
        {
            get { return this.PermitUnitName; }
        }
    }


}
