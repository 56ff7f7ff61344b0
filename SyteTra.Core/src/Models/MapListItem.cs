using System;
using System.ComponentModel;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Models
{
    /// <summary>
    ///     Represents a map list item viewmodel.
    /// </summary>
    public class MapListItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Applies to the compiler-generated event field, so handlers are not written out when the
        /// item is binary serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { set; get; }

        /// <summary>
        ///     Gets or sets the data key of the item.
        /// </summary>
        /// <value>The data key.</value>
        public string DataKey { set; get; }

        /// <summary>
        ///     Gets or sets the map item list type.
        /// </summary>
        /// <value>The type.</value>
        public MapListItemType Type { set; get; }
    }
}
