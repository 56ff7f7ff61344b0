/*
 * Lays out a bound list of SocialItem objects as a two-column grid of SyteTraSocialButton views.
 * Button presses are forwarded as a SocialButtonEvent through the event aggregator resolved from
 * CoreApp.Container. Setting ItemsSource, or any change in an observable source, clears the grid's
 * rows, columns and children and rebuilds them. Each button's binding context is a ButtonHelper
 * that pairs its item with the shared command, so a press goes to OnButtonCommand, then
 * ExecuteButtonCommand, which publishes the item.
 */
using SyteTra.Core.Events;
using SyteTra.Core.Models;
using Microsoft.Practices.Unity;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraSocialGrid : ContentView
    {
        static int _maxColumns = 2;

        /// <summary>
        /// This is static, so every grid shares it; each new instance replaces it, and buttons
        /// built afterwards get the newest instance's command.
        /// </summary>
        private static DelegateCommand<object> ButtonCommand { get; set; }

        public SyteTraSocialGrid()
        {
            InitializeComponent();

            ButtonCommand = new DelegateCommand<object>(OnButtonCommand);
        }

        async void OnButtonCommand(object obj)
        {
            if (obj is ButtonHelper)
            {
                var item = obj as ButtonHelper;
                await ExecuteButtonCommand(item.Item);
            }
        }

        async Task ExecuteButtonCommand(object item)
        {            
            CoreApp.Container.Resolve<IEventAggregator>()
                .GetEvent<SocialButtonEvent>()
            .Publish(item);
        }

        #region ItemsSourceProperty
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(SyteTraSocialGrid), null, BindingMode.TwoWay, null, OnItemsSourceChanged);

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SyteTraSocialGrid)bindable).ItemsSource = (IList)newValue;
            // An observable source gets a handler that rebuilds the whole grid on every collection
            // change.
            if (newValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)newValue).CollectionChanged += (sender, e) =>
                {
                    LoadItemsAndSetSelected(bindable);
                };
            }
            LoadItemsAndSetSelected(bindable);
        }

        public IList ItemsSource
        {
            get
            {
                return (IList)GetValue(ItemsSourceProperty);
            }
            set
            {
                // Skipping equal values also makes the write-back from OnItemsSourceChanged return
                // here without setting the value again.
                if (Equals(ItemsSource, value))
                {
                    return;
                }
                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }


        static void LoadItemsAndSetSelected(BindableObject bindable)
        {
            var control = ((SyteTraSocialGrid)bindable);
            if (control.ItemsSource == null)
                return;

            control.SocialGrid.Children.Clear();
            control.SocialGrid.RowDefinitions.Clear();
            control.SocialGrid.ColumnDefinitions.Clear();

            // The row count rounds up, so 5 items in 2 columns give ceil(2.5) = 3 rows.
            double numRows = Math.Ceiling((double)control.ItemsSource.Count / _maxColumns);

            for (int i = 0; i < numRows; i++)
                control.SocialGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            for (int i = 0; i < _maxColumns; i++)
                control.SocialGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            for (int i = 0; i < control.ItemsSource.Count; i++)
            {
                var sb = new SyteTraSocialButton();
                // Every item must be a SocialItem, or the cast throws.
                sb.BindingContext = new ButtonHelper { Item = ((SocialItem)control.ItemsSource[i]), ButtonCommand = ButtonCommand };
                // (i + 1) % 2 is 1 for even i and 0 for odd i, so column 1 - xIndex runs 0, 1
                // across each row; for example, item i = 4 lands at column 0, row 2.
                var xIndex = (i + 1) % _maxColumns;
                int yIndex = i / _maxColumns;
                control.SocialGrid.Children.Add(sb, _maxColumns - 1 - xIndex, yIndex);
            }
        }

        #endregion

    }
}
