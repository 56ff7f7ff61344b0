using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SyteTra.Core.Views
{
	public partial class SyteTraLicenseViewPage : ContentPageBase
	{
		private sealed partial class dn
		{
			/// <summary>
			/// Builds one list cell per permit; every label binds to the cell's BindingContext, so
			/// the item must expose License plus the seven detail properties, or those rows stay
			/// blank.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();
				var nameScope = new NameScope();
				NameScope.SetNameScope(cell, nameScope);

				var licenseGrid = new Grid { Margin = new Thickness(8) };
				((INameScope)nameScope).RegisterName("LicenseGrid", licenseGrid);
				if (licenseGrid.StyleId == null)
					licenseGrid.StyleId = "LicenseGrid";

				// Eight Auto rows match the title in row 0 and details in rows 1 to 7; adding a
				// detail needs another row here.
				for (int row = 0; row < 8; row++)
					licenseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var licenseTitleLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 18,
					TextColor = Color.Green
				};
				((INameScope)nameScope).RegisterName("LicenseTitleLabel", licenseTitleLabel);
				if (licenseTitleLabel.StyleId == null)
					licenseTitleLabel.StyleId = "LicenseTitleLabel";
				// The dynamic resource overrides the font family at runtime, so the title follows
				// the page's BoldFont.
				licenseTitleLabel.SetDynamicResource(Label.FontFamilyProperty, "BoldFont");
				licenseTitleLabel.SetBinding(Label.TextProperty, "License");
				Grid.SetRow(licenseTitleLabel, 0);
				licenseGrid.Children.Add(licenseTitleLabel);

				AddDetailLabel(licenseGrid, 1, "StartDate");
				AddDetailLabel(licenseGrid, 2, "EndDate");
				AddDetailLabel(licenseGrid, 3, "Latitude");
				AddDetailLabel(licenseGrid, 4, "Longitude");
				AddDetailLabel(licenseGrid, 5, "County");
				AddDetailLabel(licenseGrid, 6, "BodyOfWater");
				AddDetailLabel(licenseGrid, 7, "LocationDescription");

				cell.View = licenseGrid;
				return cell;
			}

			private static void AddDetailLabel(Grid grid, int row, string path)
			{
				var label = new Label
				{
					FontSize = 17,
					TextColor = Color.Black
				};
				label.SetBinding(Label.TextProperty, path);
				Grid.SetRow(label, row);
				grid.Children.Add(label);
			}
		}
	}
}
