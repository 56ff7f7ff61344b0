/*
 * Drives a Xamarin.Forms Map from two bindable properties: a collection of pin view models and a
 * position. Each time the collection is replaced, the existing pins are unsubscribed and removed,
 * and new pins are built from each item's coordinates, title and description. The map is then
 * framed around the new pins. Tapping a pin looks up its item by title and runs that item's
 * command. Setting the position recenters the map with a one-mile radius. Both property callbacks
 * use AssociatedObject, so they expect the behavior to be attached.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Utilities;

namespace SyteTra.Core.Behaviors
{

    public class MapPageBehavior : BindableBehavior<Map>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create<MapPageBehavior, IEnumerable<IMapPinViewModel>>(p => p.ItemsSource, null,
                propertyChanged: ItemsSourceChanged);

        public IEnumerable<IMapPinViewModel> ItemsSource
        {
            get { return (IEnumerable<IMapPinViewModel>)GetValue(ItemsSourceProperty); }
            set
            {
                if (object.Equals(ItemsSource, value))
                    return;

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The bindable property system raises this only when the value itself changes, so pins are
        /// rebuilt when the collection is replaced, not when it is changed in place.
        /// </summary>
        private static void ItemsSourceChanged(BindableObject bindable, System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            var myUserControl = bindable as MapPageBehavior;
            if (myUserControl == null)
                return;

            myUserControl.AddPins();
        }

        public static readonly BindableProperty CurrentPositionProperty =
            BindableProperty.Create<MapPageBehavior, Position>(p => p.CurrentPosition, new Position(), propertyChanged: CurrentPositionChanged);

        public Position CurrentPosition
        {
            get { return (Position)(GetValue(CurrentPositionProperty)); }
            set
            {
                if (CurrentPosition == value)
                    return;

                SetValue(CurrentPositionProperty, value);
                OnPropertyChanged();
            }
        }

        private static void CurrentPositionChanged(BindableObject bindable, Position oldValue, Position newValue)
        {
            var myUserControl = bindable as MapPageBehavior;
            if (myUserControl == null)
                return;

	        myUserControl.AssociatedObject.MoveToRegion(MapSpan.FromCenterAndRadius(newValue, Distance.FromMiles(1)));
        }

        private void AddPins()
        {
            var formsMap = AssociatedObject;

            // Walks backwards so RemoveAt does not shift the indexes still to be visited, and
            // unsubscribes each pin so removed pins stop calling this behavior.
            for (var i = formsMap.Pins.Count - 1; i >= 0; i--)
            {
                formsMap.Pins[i].Clicked -= PinOnClicked;
                formsMap.Pins.RemoveAt(i);
            }

            if (ItemsSource == null) return;

            foreach (var pin in ItemsSource.Select(x =>
            {
                var p = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(x.Latitude, x.Longitude),
                    Label = x.Title,
                    Address = x.Description
                };

                // This subscription is undone by the removal loop at the top of this method on the
                // next rebuild.
                p.Clicked += PinOnClicked;

                return p;
            }).ToArray())
            {
                formsMap.Pins.Add(pin);
            }

            PositionMap();
        }

        private void PinOnClicked(object sender, System.EventArgs eventArgs)
        {
            var pin = sender as Pin;
            if (pin == null || ItemsSource == null) return;

            // Items are matched by Title against the pin's Label, so when titles are duplicated
            // the first matching item wins.
            var item = ItemsSource.FirstOrDefault(x => x.Title == pin.Label);
            if (item == null) return;

            if (item.Command == null) return;

            item.Command.Execute(item);
        }

        private void PositionMap()
        {
            if (ItemsSource == null || !ItemsSource.Any())
                return;

			// A single point has no spread to measure, so it gets a fixed one-mile radius instead
			// of a computed one.
			if (ItemsSource.Count() == 1)
			{
			    var item = ItemsSource.FirstOrDefault();
				AssociatedObject.MoveToRegion(MapSpan.FromCenterAndRadius(
					new Position(item.Latitude, item.Longitude), Distance.FromMiles(1)));
			    return;
            }

            // The centre is the mean of the coordinates, not the middle of the bounding box:
            // latitudes 10, 10 and 40 give a centre of 20, while the box runs from 10 to 40.
            var centerPosition = new Position(ItemsSource.Average(x => x.Latitude), ItemsSource.Average(x => x.Longitude));
            var lowLong = ItemsSource.Min(x => x.Longitude);
            var lowLat = ItemsSource.Min(x => x.Latitude);
            var highLong = ItemsSource.Max(x => x.Longitude);
            var highLat = ItemsSource.Max(x => x.Latitude);

            // The radius is half the corner-to-corner distance of the bounding box, and the result
            // is read as miles by Distance.FromMiles below.
            var distance = MapHelper.CalculateDistance(lowLat, lowLong, highLat, highLong, 'M')/2;

            AssociatedObject.MoveToRegion(MapSpan.FromCenterAndRadius(centerPosition, Distance.FromMiles(distance)));

            //HACK: For some reason when called in this method, it positions it incorrectly so I have to call it within a timer
            Xamarin.Forms.Device.StartTimer(System.TimeSpan.FromMilliseconds(500), () =>
            {
                // Returning false makes this delayed repeat of the same move run once.
                AssociatedObject.MoveToRegion(MapSpan.FromCenterAndRadius(centerPosition, Distance.FromMiles(distance)));
                return false;
            });
        }
    }
}
