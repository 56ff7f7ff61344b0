using System;
using System.ComponentModel;

namespace SyteTra.Core.Models
{
    /// <summary>
    ///     Represents a social item viewmodel.
    /// </summary>
    public class SocialItem : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized on the event's backing field keeps attached handlers out of binary
        /// serialization of the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { set; get; }

        /// <summary>
        ///     Gets or sets the icon image.
        /// </summary>
        /// <value>The icon.</value>
        public string Icon { set; get; }

        /// <summary>
        ///     Gets or sets the URL key.
        /// </summary>
        /// <value>The URL.</value>
        public string UrlKey { set; get; }

        public string EmailAddress { set; get; }
    }
}
