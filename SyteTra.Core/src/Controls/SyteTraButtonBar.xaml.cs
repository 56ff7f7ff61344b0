/*
 * Shows one equal-width button per item of a bindable list in a single-row grid, and publishes the
 * tapped item as a ButtonBarButtonEvent through the event aggregator from CoreApp.Container.
 * Setting ItemsSource rebuilds the buttons, and if the list raises collection-change
 * notifications, each change rebuilds them again. Each button's binding context is a ButtonHelper
 * pairing its item with the command, whose handler unwraps the item and publishes it.
 */
using SyteTra.Core.Events;
using SyteTra.Core.Models;
using Microsoft.Practices.Unity;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#region Using

#endregion

namespace SyteTra.Core.Controls 
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyteTraButtonBar : ContentView
	{
		#region Properties

		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create
			(
				propertyName: "ItemsSource",
				returnType: typeof(IEnumerable),
				declaringType: typeof(SyteTraButtonBar),
				propertyChanged: OnItemsSourceChanged
			);

		/// <summary>
		/// Static, so all bars share one command, and each constructed bar replaces it with one
		/// bound to its own handler.
		/// </summary>
		private static DelegateCommand<object> ButtonCommand { get; set; }

		#endregion

		#region Constructor

		public SyteTraButtonBar()
		{
			InitializeComponent();

			// Must exist before any buttons are built, since LoadItemsAndSetSelected copies it
			// into each ButtonHelper.
			ButtonCommand = new DelegateCommand<object>(OnButtonCommand);
		}

		#endregion

		#region Methods

		private async void OnButtonCommand(object obj)
		{
			// Any parameter that is not a ButtonHelper is ignored and nothing is published.
			if (obj is ButtonHelper)
			{
				await ExecuteButtonCommand((obj as ButtonHelper).Item);
			}
		}

		private async Task ExecuteButtonCommand(object item)
		{
			IEventAggregator eventAggregator = CoreApp.Container.Resolve<IEventAggregator>();
			eventAggregator.GetEvent<ButtonBarButtonEvent>().Publish(item);
		}

		private static void OnColumnSpacingChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SyteTraButtonBar control = (SyteTraButtonBar)bindable;
			control.ButtonBarGrid.ColumnSpacing = (int)newValue;
		}

		private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SyteTraButtonBar control = (SyteTraButtonBar)bindable;
			// A null value reaches LoadItemsAndSetSelected, which returns early and leaves the
			// existing buttons in place.
			control.ItemsSource = (IList)newValue;

			// Force the UI to update if if a call to AddRange/Add/Clear was used on a bound ObservableCollection
			if (newValue is System.Collections.Specialized.INotifyCollectionChanged)
			{
				((System.Collections.Specialized.INotifyCollectionChanged)newValue).CollectionChanged += (sender, args) =>
				{
					LoadItemsAndSetSelected(bindable);
				};
			}

			LoadItemsAndSetSelected(bindable);
		}

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set
			{
				// Called from OnItemsSourceChanged with the value already stored, so this returns
				// early and the change callback does not fire again.
				if (Equals(ItemsSource, value)) return;
				SetValue(ItemsSourceProperty, value);
				OnPropertyChanged();
			}
		}

		private static void LoadItemsAndSetSelected(BindableObject bindable)
		{
			SyteTraButtonBar control = (SyteTraButtonBar)bindable;

			if (control.ItemsSource == null) { return; }

			// Clears buttons and columns first so a rebuild never stacks onto the previous layout.
			control.ButtonBarGrid.Children.Clear();
			control.ButtonBarGrid.ColumnDefinitions.Clear();

			for (int i = 0; i < ((IList)control.ItemsSource).Count; i++)
			{
				// A star width of 1 per column splits the row evenly; four items give each a
				// quarter.
				control.ButtonBarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}

			for (int i = 0; i < ((IList)control.ItemsSource).Count; i++)
			{
				var button = new SyteTraButtonBarButton
				{
					BindingContext = new ButtonHelper
					{
						Item = control.ItemsSource[i],
						ButtonCommand = ButtonCommand
					}
				};

				// Item i goes in column i of row 0.
				control.ButtonBarGrid.Children.Add(button, i, 0);
			}
		}

		#endregion
	}
}
