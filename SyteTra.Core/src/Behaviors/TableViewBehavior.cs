/*
 * Fills a TableView from a bound collection of title and data pairs. Whenever the collection is
 * replaced, the table root is cleared and a single section titled "Survey Questions" is added.
 * Each pair then becomes a KeyValueCell in that section.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using SyteTra.Core.Controls;
using SyteTra.Core.ViewModels;

namespace SyteTra.Core.Behaviors
{
    public class TableViewBehavior : BindableBehavior<TableView>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create<TableViewBehavior, IEnumerable<MapListKeyValuePair>>(p => p.ItemsSource, null,
                propertyChanged: ItemsSourceChanged);

        public IEnumerable<MapListKeyValuePair> ItemsSource
        {
            get { return (IEnumerable<MapListKeyValuePair>)GetValue(ItemsSourceProperty); }
            set
            {
                if (object.Equals(ItemsSource, value))
                    return;

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Like the map behavior, this relies on AssociatedObject, so the collection should only
        /// change while the behavior is attached.
        /// </summary>
        private static void ItemsSourceChanged(BindableObject bindable, System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            var myUserControl = bindable as TableViewBehavior;
            if (myUserControl == null)
                return;

            myUserControl.AddCells();
        }

        private void AddCells()
        {
            var tableView = AssociatedObject;
            tableView.Root.Clear();

            TableSection section = new TableSection("Survey Questions");
            tableView.Root.Add(section);

            // The section is added before this check, so a null collection still leaves an empty
            // titled section in the table.
            if (ItemsSource == null) return;

            foreach (MapListKeyValuePair keyvalue in ItemsSource)
            {
                section.Add(new KeyValueCell(keyvalue.Title, keyvalue.Data));
            }
        }

        private void PinOnClicked(object sender, System.EventArgs eventArgs)
        {
            var pin = sender as Pin;
            if (pin == null) return;

            ItemsSource.FirstOrDefault(x => x.Title == pin.Label);
        }

    }
}
