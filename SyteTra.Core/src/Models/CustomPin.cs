/*
 * Extends the map pin with a Url whose setter raises a change notice only when the text differs by
 * ordinal comparison. A private Title follows the same pattern, and the other private properties
 * are get-only.
 */
using System;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Models
{
    public class CustomPin : Pin
    {
        string title;
        string url;

        string Title
        {
            get { return this.title; }
            set
            {
                if (string.Equals(this.title, value,
                    StringComparison.Ordinal))
                    return;

                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        string Description { get; }
        double Latitude { get; }
        double Longitude { get; }
        string Link { get; }

        public string Url {
            get { return this.url; }
            set
            {
                if (string.Equals(this.url, value,
                    StringComparison.Ordinal))
                    return;

                this.url = value;
                this.OnPropertyChanged("Url");
            }
        }
    }
}
