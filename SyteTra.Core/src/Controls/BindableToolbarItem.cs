using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
	public class BindableToolbarItem : ToolbarItem
	{
		public static readonly BindableProperty IsVisibleProperty =
			BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), false, BindingMode.OneWay, null, OnIsVisibleChanged);

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// Changes made while detached are skipped by the callback, so the current value is
			// replayed once a parent exists. With the default of false, this removes the item.
			OnIsVisibleChanged(this, false, IsVisible);
		}

		public bool IsVisible
		{
			get { return (bool)GetValue(IsVisibleProperty); }
			set
			{
				if (IsVisible == value)
					return;

				SetValue(IsVisibleProperty, value);
				OnPropertyChanged(nameof(IsVisible));
			}
		}

		private static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var toolItem = bindable as BindableToolbarItem;
			if (toolItem?.Parent == null)
				return;

			// The parent is expected to be a Page, which owns the toolbar items.
			var items = ((Page)toolItem.Parent).ToolbarItems;

			// First, check to see if we need to show or hide it
			if ((bool)newValue)
			{
				// If it's not currently shown, re-add it to the toolbar
				if (!items.Contains(toolItem))
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						items.Add(toolItem);
					});
				}
			}
			else if (!(bool)newValue && items.Contains(toolItem))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					items.Remove(toolItem);
				});
			}
		}

		#region Constructors

		public BindableToolbarItem() : base()
		{
		}

		#endregion
	}
}
