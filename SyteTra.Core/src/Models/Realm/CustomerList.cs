/*
 * Defines the locally stored Realm records for customers, their licenses, scanned customers and a
 * version number, plus CustomerList, a plain container for a list of customers. Each stored
 * property keeps a private backing field and a setter that returns early on an unchanged value and
 * otherwise raises PropertyChanged under the property's name. Customer links to its licenses
 * through a Realm-managed list, and ScannedCustomer exposes a read-only Date derived from
 * ScanDate.
 */
using System;
using System.Collections.Generic;
using SyteTra.Core.Services;
using Newtonsoft.Json;
using Realms;

namespace SyteTra.Core.Models.Realm
{
    /// <summary>
    /// Not a RealmObject, so it is never stored itself; Customers stays null until assigned.
    /// </summary>
    public class CustomerList
    {
        public List<Customer> Customers { get; set; }

        public CustomerList()
        {

        }
    }

    public class Customer : RealmObject
    {
        private int _id;
        private string _firstName;
        private string _lastName;
        private string _residencyType;
        private DateTimeOffset _birthDate;
        private bool _hasRevocations;

        /// <summary>
        /// As primary key, Id allows at most one stored Customer per value.
        /// </summary>
        [PrimaryKey]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id == value)
                {
                    return;
                }
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                // Ordinal comparison treats "Smith" and "smith" as different and raises a change;
                // null over null does not.
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _firstName = value;
                RaisePropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _lastName = value;
                RaisePropertyChanged("LastName");
            }
        }

        public string ResidencyType
        {
            get { return _residencyType; }
            set
            {
                if (string.Equals(_residencyType, value, StringComparison.Ordinal))
                {
                    return;
                }
                _residencyType = value;
                RaisePropertyChanged("ResidencyType");
            }
        }

        public DateTimeOffset BirthDate
        {
            get { return _birthDate; }
            set
            {
                // DateTimeOffset equality compares instants, so setting 14:00+02:00 over
                // 12:00+00:00 counts as unchanged and the stored offset is kept.
                if (_birthDate == value)
                {
                    return;
                }
                _birthDate = value;
                RaisePropertyChanged("BirthDate");
            }
        }
        public bool HasRevocations
        {
            get { return _hasRevocations; }
            set
            {
                if (_hasRevocations == value)
                {
                    return;
                }
                _hasRevocations = value;
                RaisePropertyChanged("HasRevocations");
            }
        }
		/// <summary>
		/// Getter-only: Realm supplies the list, so callers add or remove licenses in it rather
		/// than assigning a new list.
		/// </summary>
		public IList<License> Licenses { get; }

        public Customer()
        {

        }
    }

	/// <summary>
	/// Has no primary key, unlike Customer, so several stored licenses may share an Id.
	/// </summary>
	public class License : RealmObject
	{
		private int _id;
		private string _description;
		private DateTimeOffset _startDate;
        private DateTimeOffset _expireDate;

		public int Id
		{
			get { return _id; }
			set
			{
				if (_id == value)
				{
					return;
				}
				_id = value;
				RaisePropertyChanged("Id");
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				if (string.Equals(_description, value, StringComparison.Ordinal))
				{
					return;
				}
				_description = value;
				RaisePropertyChanged("Description");
			}
		}

		public DateTimeOffset StartDate
		{
			get { return _startDate; }
			set
			{
				if (_startDate == value)
				{
					return;
				}
				_startDate = value;
				RaisePropertyChanged("StartDate");
			}
		}

        public DateTimeOffset ExpireDate
        {
            get { return _expireDate; }
            set
            {
                if (_expireDate == value)
                {
                    return;
                }
                _expireDate = value;
                RaisePropertyChanged("ExpireDate");
            }
        }
    }

	/// <summary>
	/// Without a primary key, repeated scans of one customer can be stored as separate records.
	/// </summary>
	public class ScannedCustomer : RealmObject
	{
		private int _customerId;
		private string _customerName;
		private DateTimeOffset _scanDate;

		public int CustomerId
		{
			get { return _customerId; }
			set
			{
				if (_customerId == value)
				{
					return;
				}
				_customerId = value;
				RaisePropertyChanged("CustomerId");
			}
		}

		public string CustomerName
		{
			get { return _customerName; }
			set
			{
				if (string.Equals(_customerName, value, StringComparison.Ordinal))
				{
					return;
				}
				_customerName = value;
				RaisePropertyChanged("CustomerName");
			}
		}

		public DateTimeOffset ScanDate
		{
			get { return _scanDate; }
			set
			{
				if (_scanDate == value)
				{
					return;
				}
				_scanDate = value;
                // Date is computed from ScanDate and has no setter, so its change is announced
                // here; without this, anything bound to Date would keep the old value.
                RaisePropertyChanged("Date");
                RaisePropertyChanged("ScanDate");
			}
		}
        /// <summary>
        /// DateTimeOffset.DateTime drops the offset and keeps the clock time, so 09:00-05:00
        /// becomes 09:00 with an unspecified kind.
        /// </summary>
        public DateTime Date { get { return this.ScanDate.DateTime; } }
	}

    public class RealmVersion : RealmObject
    {
        private double _versionNumber;

        public double VersionNumber
        {
            get { return _versionNumber; }
            set
            {
                // Exact double comparison: setting 1.0000001 over 1.0 counts as a change and
                // raises the event.
                if (_versionNumber == value)
                {
                    return;
                }
                _versionNumber = value;
                RaisePropertyChanged("VersionNumber");
            }
        }
    }
}
