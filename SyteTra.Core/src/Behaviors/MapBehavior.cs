using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using SyteTra.Core.Interfaces;

namespace SyteTra.Core.Behaviors
{
    /// <summary>
    /// Keeps one map pin per item of ItemsSource (label = Title, address = Description, position
    /// from Latitude/Longitude). Tapping a pin runs the item's Command with the item. The pins are
    /// rebuilt when a new collection is bound and when the bound collection changes. The map's
    /// region is left to the page. MapPageBehavior is the same for IMapPinViewModel items.
    /// </summary>
    public class MapBehavior : BindableBehavior<Map>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<ILocationViewModel>), typeof(MapBehavior), null,
                propertyChanged: OnItemsSourceChanged);

        public IEnumerable<ILocationViewModel> ItemsSource
        {
            get { return (IEnumerable<ILocationViewModel>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The pins this behaviour put on the map, so a rebuild removes only those.
        /// </summary>
        private readonly List<Pin> pins = new List<Pin>();

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (MapBehavior)bindable;

            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= behavior.OnCollectionChanged;

            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += behavior.OnCollectionChanged;

            behavior.AddPins();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AddPins();
        }

        protected override void OnAttachedTo(Map map)
        {
            base.OnAttachedTo(map);
            AddPins();
        }

        protected override void OnDetachingFrom(Map map)
        {
            if (ItemsSource is INotifyCollectionChanged collection)
                collection.CollectionChanged -= OnCollectionChanged;

            RemovePins();
            base.OnDetachingFrom(map);
        }

        private void RemovePins()
        {
            if (AssociatedObject != null)
            {
                foreach (var pin in pins)
                    AssociatedObject.Pins.Remove(pin);
            }

            pins.Clear();
        }

        private void AddPins()
        {
            // Not attached yet: OnAttachedTo builds the pins.
            if (AssociatedObject == null)
                return;

            RemovePins();

            if (ItemsSource == null)
                return;

            foreach (var item in ItemsSource)
            {
                var pin = new Pin
                {
                    Type = PinType.Place,
                    Label = item.Title,
                    Address = item.Description,
                    Position = new Position(item.Latitude, item.Longitude)
                };

                // Each pin runs its own item's command, so equal titles cannot mix items up.
                var pinItem = item;
                pin.Clicked += (sender, args) => pinItem.Command?.Execute(pinItem);

                pins.Add(pin);
                AssociatedObject.Pins.Add(pin);
            }
        }
    }
}
