/*
 * Shows a single-row tab bar built from a bindable list of TabBarItem objects and publishes the
 * tapped item as a TabBarButtonEvent. The bar is rebuilt when ItemsSource is set, on each
 * collection-change notification, and after each tap. A tap first stores the item's Id in
 * CoreApp.CurrentTab, so the rebuild marks the new active tab. An item flagged ReplacesActiveTab
 * gets no column of its own and is shown in the current tab's slot unless
 * CoreApp.ShowingReplacementTab is true.
 */
using SyteTra.Core.Events;
using SyteTra.Core.Models;
using Microsoft.Practices.Unity;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#region Using

#endregion

namespace SyteTra.Core.Controls 
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyteTraTabBar : ContentView
	{
		#region Properties

		/// <summary>
		/// The list is expected to hold TabBarItem objects.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty = 
			BindableProperty.Create
			(
				propertyName: "ItemsSource", 
				returnType: typeof(IEnumerable), 
				declaringType: typeof(SyteTraTabBar),
				propertyChanged: OnItemsSourceChanged
			);

		#endregion

		#region Constructor

		public SyteTraTabBar()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

		private async void OnButtonCommand(object obj)
		{
			// Both checks are needed because the helper's Item is typed object; anything else is
			// ignored.
			if
			(
				obj is ButtonHelper &&
				(obj as ButtonHelper).Item is TabBarItem
			)
			{
				TabBarItem item = (obj as ButtonHelper).Item as TabBarItem;
				await ExecuteButtonCommand(item);
			}
		}

		private async Task ExecuteButtonCommand(TabBarItem item)
		{
			// Runs on the main thread because it rebuilds the grid's children. Storing the tab,
			// redrawing and then publishing means subscribers see the updated CurrentTab.
			Device.BeginInvokeOnMainThread(() =>
			{
				IEventAggregator eventAggregator = CoreApp.Container.Resolve<IEventAggregator>();

				CoreApp.CurrentTab = item.Id;
				LoadItemsAndSetSelected(this);
				eventAggregator.GetEvent<TabBarButtonEvent>().Publish(item);
			});
		}

		private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SyteTraTabBar control = (SyteTraTabBar)bindable;

			// A null list returns early, leaving the previous tabs on screen.
			if (newValue == null) { return; }

			control.ItemsSource = (IList)newValue;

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
				if (Equals(ItemsSource, value)) { return; }
				SetValue(ItemsSourceProperty, value);
				OnPropertyChanged();
			}
		}

		private static void LoadItemsAndSetSelected(BindableObject bindable)
		{
			SyteTraTabBar control = (SyteTraTabBar)bindable;

			if (control.ItemsSource == null) { return; }

			control.TabBarGrid.Children.Clear();
			control.TabBarGrid.ColumnDefinitions.Clear();

			// Only the first flagged item becomes the replacement; any other flagged items are
			// simply not shown.
			TabBarItem replacementTabBarItem = control.ItemsSource.Cast<TabBarItem>().FirstOrDefault(r => r.ReplacesActiveTab);

			//Add the columns
			for (int i = 0; i < ((IList)control.ItemsSource).Count; i++)
			{
				// Flagged items are left out of the column count, so three items with one flagged
				// give two columns.
				if (!((TabBarItem)control.ItemsSource[i]).ReplacesActiveTab)
				{
					control.TabBarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				}
			}

			//Add the tabs
			int column = 0;
			for (int i = 0; i < ((IList)control.ItemsSource).Count; i++)
			{
				TabBarItem item = (TabBarItem)control.ItemsSource[i];

				// Set the active status of the button
				if (!item.ReplacesActiveTab)
				{
					// While a replacement exists no tab is active; otherwise the tab whose index
					// equals CurrentTab is.
					item.IsActive = replacementTabBarItem == null ? CoreApp.CurrentTab == i : false;

					var helper = new ButtonHelper();

					// With items A, R (flagged), B, CurrentTab 0 and ShowingReplacementTab false,
					// the column-0 button carries R instead of A.
					if (CoreApp.CurrentTab == i && replacementTabBarItem != null && CoreApp.ShowingReplacementTab == false)
					{
						helper.Item = replacementTabBarItem;
					}
					else
					{
						helper.Item = control.ItemsSource[i];
					}

					helper.ButtonCommand = new DelegateCommand<object>(control.OnButtonCommand);

					// Create the button
					var button = new SyteTraTabBarButton
					{
						BindingContext = helper
					};

					// column advances only for placed tabs, so it lags i after a flagged item; in
					// that example B lands in column 1.
					control.TabBarGrid.Children.Add(button, column++, 0);
				}
			}
		}

		#endregion
	}
}
