/*
 * Event data that carries a single map Position for tap events.
 */
using System;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.ViewModels
{
    public class MapTapEventArgs : EventArgs
    {
        public Position Position { get; set; }
    }
}
