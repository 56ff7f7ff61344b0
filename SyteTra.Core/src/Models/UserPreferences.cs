using System;
using System.ComponentModel;

namespace SyteTra.Core.Models
{
    /// <summary>
    /// SendNotifications defaults to false, so a new instance opts out until it is set.
    /// </summary>
    public class UserPreferences : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Gets or sets whether the user wants to receive harvest and license notifications.
        /// </summary>
        /// <value>
        ///     <c>true</c> if send notifications; otherwise, <c>false</c>.
        /// </value>
        public bool SendNotifications { get; set; }
    }
}
