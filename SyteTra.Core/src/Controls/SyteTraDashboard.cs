/*
 * Shows dashboard items as a two-column grid of buttons and publishes the clicked item through the
 * Prism event aggregator. Setting ItemsSource triggers OnItemsSourceChanged, which moves the
 * collection-changed subscription from the old list to the new one and rebuilds the grid. Any
 * later change to an observable list rebuilds the grid again. Each button's binding context pairs
 * its item with the static ButtonCommand, whose handler resolves the event aggregator from the app
 * container and publishes a DashboardButtonEvent.
 */
namespace SyteTra.Core.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Threading.Tasks;
    using SyteTra.Core.Events;
    using Microsoft.Practices.Unity;
    using Prism.Events;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraDashboard : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(SyteTraDashboard),
                null,
                BindingMode.TwoWay,
                null,
                OnItemsSourceChanged);

        /// <summary>
        /// Static, so all dashboards share it; each constructor replaces it, and buttons built
        /// afterwards invoke the handler of the most recently constructed dashboard.
        /// </summary>
        private static Prism.Commands.DelegateCommand<object> ButtonCommand { get; set; }

        /// <summary>
        /// Kept so the same delegate can be removed from the old collection when ItemsSource
        /// changes; null when the current source is not observable.
        /// </summary>
        private NotifyCollectionChangedEventHandler collectionChangedHandler;

        public SyteTraDashboard()
        {
            this.InitializeComponent();

            ButtonCommand = new Prism.Commands.DelegateCommand<object>(this.OnButtonCommand);
        }

        /// <summary>
        /// Handles when buttons are clicked
        /// </summary>
        /// <param name="obj">Item for button</param>
        private async void OnButtonCommand(object obj)
        {
            // Parameters other than a ButtonHelper are ignored.
            if (obj is ButtonHelper buttonHelper)
            {
                await this.ExecuteButtonCommand(buttonHelper.Item);
            }
        }

        /// <summary>
        /// Executes button command
        /// </summary>
        /// <param name="item">DashboardItem of the clicked button</param>
        /// <returns>AsyncTask</returns>
        private async Task ExecuteButtonCommand(object item)
        {
            CoreApp.Container.Resolve<IEventAggregator>().GetEvent<DashboardButtonEvent>().Publish(item);
        }

        /// <summary>
        /// Gets or sets collection of DashboardItems
        /// </summary>
        public IList ItemsSource
        {
            get => (IList)this.GetValue(ItemsSourceProperty);
            set
            {
                if (Equals(this.ItemsSource, value))
                {
                    return;
                }

                this.SetValue(ItemsSourceProperty, value);
                this.OnPropertyChanged(nameof(this.ItemsSource));
            }
        }

        /// <summary>
        /// Handles when items source property changes
        /// </summary>
        /// <param name="bindable">The changed control</param>
        /// <param name="oldValue">Old items source</param>
        /// <param name="newValue">New items source</param>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SyteTraDashboard)bindable).ItemsSource = (IList)newValue;

            var control = (SyteTraDashboard)bindable;
            // Detach from the previous list first so that list can no longer rebuild this
            // control's grid.
            if (oldValue is INotifyCollectionChanged oldCollectionChanged && control.collectionChangedHandler != null)
            {
                oldCollectionChanged.CollectionChanged -= control.collectionChangedHandler;
            }

            control.collectionChangedHandler = null;

            if (newValue is INotifyCollectionChanged newCollectionChanged)
            {
                // Any change, whatever its kind, rebuilds the whole grid rather than updating
                // single cells.
                control.collectionChangedHandler = (sender, e) =>
                {
                    LoadItemsAndSetSelected(bindable);
                };
                newCollectionChanged.CollectionChanged += control.collectionChangedHandler;
            }

            LoadItemsAndSetSelected(bindable);
        }

        /// <summary>
        /// Loads items into dashboard
        /// </summary>
        /// <param name="bindable">The changed control</param>
        private static void LoadItemsAndSetSelected(BindableObject bindable)
        {
            SyteTraDashboard control = (SyteTraDashboard)bindable;
            // A null source leaves the existing buttons in place.
            if (control.ItemsSource == null)
            {
                return;
            }

            control.DashboardGrid.Children.Clear();
            control.DashboardGrid.RowDefinitions.Clear();

            // Two items per row, rounded up: 5 items need Math.Ceiling(2.5) = 3 rows, each given
            // an equal star height.
            double numRows = Math.Ceiling(control.ItemsSource.Count / 2d);
            for (int i = 0; i < numRows; i++)
            {
                control.DashboardGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }

            for (int i = 0; i < control.ItemsSource.Count; i++)
            {
                // Each entry must be a DashboardItem; the cast throws for any other element type.
                var button = new SyteTraDashboardButton()
                {
                    BindingContext = new ButtonHelper()
                    {
                        Item = (Models.DashboardItem)control.ItemsSource[i],
                        ButtonCommand = ButtonCommand
                    }
                };

                // Even indices land in column 0 and odd ones in column 1: for i = 3, (3 + 1) % 2 =
                // 0 maps to column 1, and row 3 / 2 = 1.
                var column = (i + 1) % 2;
                var row = i / 2;

                control.DashboardGrid.Children.Add(button, column == 0 ? 1 : 0, row);

                // An odd count leaves the last item alone in its row, so it spans both columns;
                // with 5 items, item 4 fills row 2.
                if (i == control.ItemsSource.Count - 1 && i % 2 == 0)
                {
                    Grid.SetColumnSpan(button, 2);
                }
            }
        }
    }
}
