using System;
using System.ComponentModel;

namespace SyteTra.Core.Models
{
    /// <summary>
    /// A saved game check and its send state. Sent starts false and NumberOfRetries starts at 0.
    /// CreateDate and SentDate are DateTime and hold DateTime.MinValue until set. DateSubmitted is
    /// a separate string, so the two send times can differ in type and format. HarvestRecordID is 0
    /// until assigned.
    /// </summary>
    public class GameCheckRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps handlers attached to the event out of binary serialization of saved records.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public GameCheckData Data { get; set; }
        /// <summary>
        /// Gets or sets whether or not the game check was sent.
        /// </summary>
        /// <value><c>true</c> if sent; otherwise, <c>false</c>.</value>
        public bool Sent { get; set; }

        /// <summary>
        /// Gets or sets when the game check was actually sent.        
        /// </summary>
        public string DateSubmitted { set; get; }

        /// <summary>
        /// Gets or sets the number of retries that were sent.
        /// </summary>
        public int NumberOfRetries { set; get; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        public DateTime CreateDate { set; get; }

        /// <summary>
        /// Gets or sets the date sent.
        /// </summary>
        /// <value>The date sent.</value>
        public DateTime SentDate { get; set; }
        /// <summary>
        /// Gets or sets the confirmation number of the submitted game check.
        /// </summary>
        /// <value>The confirmation number.</value>
        public string ConfirmationNumber { get; set; }

        /// <summary>
        /// Gets or sets the location name for the harvest.
        /// </summary>
        /// <value>The name of the location.</value>
        public string LocationName { get; set; }

        /// <summary>
        /// Gets or sets whether harvest is for testing.
        /// </summary>
        public bool TestMode { get; set; }

        /// <summary>
        /// Gets or sets the harvest record id.
        /// </summary>
        public int HarvestRecordID { get; set; }
    }
}
