/*
 * Shows a customer's licenses either as native controls or in a web view. The whole layout is
 * built in code and bound by name to a Prism-autowired view model. The constructor builds the
 * layout through InitializeComponent, then reads the local configuration to show or hide the QR
 * code area and the waterfowl blinds button. OnSizeAllocated swaps between portrait and landscape
 * copies of the name and details labels. CreateLicenseTemplate supplies the license rows and the
 * nested WaterfowlBlindTemplate the blind rows, while the view model's ShowingLicenses picks which
 * list is visible. A dimmed rename overlay and a full-page message share the root grid's single
 * cell, stacked above the main layout.
 */
using System;
using System.Linq;
using SyteTra.Core.Utilities;
using SyteTra.Core.Services;
using SyteTra.Core.ViewModels;
using Plugin.PushNotification;
using Prism.Events;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using SyteTra.Core.Controls;
using SyteTra.Core.Converters;
using Prism.Mvvm;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using SyteTra.Core.Models;
using Xamarin.Forms.Internals;

namespace SyteTra.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraLicenseViewPage : ContentPageBase
    {
        #region private varibles

        private double width;
        private double height;

        /// <summary>
        /// Readonly copies of controls made in InitializeComponent. ShowNativeView here comes from
        /// the local configuration, while the native layout's own visibility binds to the view
        /// model's property of the same name.
        /// </summary>
        readonly ScrollView barcodeScrollView;
        readonly bool ShowNativeView;
        readonly Label customerDetailsPortrait;
        readonly Label customerDetailsHorizontal;
        readonly Label customerNamePortrait;
        readonly Label customerNameHorizontal;
        readonly Button waterfowlBlindsButton;

        #endregion private varibles

        public SyteTraLicenseViewPage(object args)
        {
            // Must come first: it sets Resources and creates the controls copied into the readonly
            // fields below. It also throws KeyNotFoundException if a key such as
            // LicensePageTextColor is in neither the page nor the application resources.
            InitializeComponent();

            var context = BindingContext;
            NavigationPage.SetBackButtonTitle(this, " ");

            // The native-view flag and the URL check below both use this single read;
            // ShowNativeView is readonly, so the value holds for the page's lifetime.
            var config = ConfigService.GetLocalConfigurationStatic();
            ShowNativeView = config.NativeLicenseView;
            // The controls are built in code by InitializeComponent.
            barcodeScrollView = BarcodeScrollView;
            barcodeScrollView.IsVisible = ShowNativeView;
            customerDetailsPortrait = CustomerDetailsPortait;
            customerDetailsHorizontal = CustomerDetailsLandscape;
            customerNamePortrait = CustomerNamePortrait;
            customerNameHorizontal = CustomerNameLandscape;
            waterfowlBlindsButton = WaterfowlBlindsButton;

            // Matching is case-insensitive, so any casing of "virginia" in the URL shows the
            // button.
            if (config.Urls["LICENSEDATAURL"].ToLower().Contains("virginia"))
            {
                waterfowlBlindsButton.IsVisible = true;
            }
            else
            {
                waterfowlBlindsButton.IsVisible = false;
            }
        }

        /// <summary>
        /// CreateLicenseTemplate returns a fresh DataTemplate, and CreateContent runs its factory
        /// once, so each call yields one new ViewCell for the licenses list.
        /// </summary>
        private object LoadLicenseTemplate() => CreateLicenseTemplate().CreateContent();

        /// <summary>
        /// A new WaterfowlBlindTemplate per cell; it holds no state, so each call just returns a
        /// fresh ViewCell.
        /// </summary>
        private object LoadWaterfowlBlindTemplate() => new WaterfowlBlindTemplate().LoadDataTemplate();

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            {
                // Runs on every allocation, even when the size is unchanged.
                barcodeScrollView.IsVisible = ShowNativeView;
            }
            // Size allocation can repeat with unchanged dimensions, so labels are toggled only
            // when the size differs from the last one seen. The stored size starts at zero, so the
            // first real allocation always applies.
            if (width != this.width || height != this.height)
            {
                // The size is stored before the labels are toggled. For example, 400×800 followed
                // by 800×400 shows the landscape labels, and a repeated 800×400 call then skips
                // this block.
                this.width = width;
                this.height = height;

                // A square screen counts as portrait, because equal width and height take the
                // narrow branch.
                if (width > height)
                {

                    // Landscape: the name spans both rows of column 0, and the details span column
                    // 1, sharing it with the barcode area and the transparent QR button.
                    customerDetailsPortrait.IsVisible = false;
                    customerDetailsHorizontal.IsVisible = true;
                    customerNamePortrait.IsVisible = false;
                    customerNameHorizontal.IsVisible = true;
                }
                else
                {
                    // Portrait: the name sits in row 0 and the details in row 1, both in column 0.
                    customerDetailsPortrait.IsVisible = true;
                    customerDetailsHorizontal.IsVisible = false;
                    customerNamePortrait.IsVisible = true;
                    customerNameHorizontal.IsVisible = false;
                }
            }
        }

		/// <summary>
		/// Controls created by InitializeComponent. CustomerInfo stays hidden and only carries the
		/// view model's text; the QR image uses it as its BindingContext and reads its Text.
		/// </summary>
		private SRLabel CustomerNamePortrait;
		private SRLabel CustomerNameLandscape;
		private Label CustomerDetailsPortait;
		private Label CustomerDetailsLandscape;
		private ScrollView BarcodeScrollView;
		private Entry CustomerInfo;
		private Button WaterfowlBlindsButton;

		/// <summary>
		/// For container navigation; the view model is attached by Prism autowiring.
		/// </summary>
		public SyteTraLicenseViewPage() : this(null)
		{
		}

		/// <summary>
		/// Looks up the page's own resources first, then the application's, so a page-level key
		/// overrides an app-wide one (an app-wide OnPlatform value gives its value). Throws if neither has the key, and an InvalidCastException if
		/// the stored value is not T.
		/// </summary>
		private T StaticResource<T>(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return (T)value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value is OnPlatform<T> onPlatform ? onPlatform : (T)value;
			}
			throw new KeyNotFoundException("StaticResource not found for key " + key);
		}

		/// <summary>
		/// Page resources must be assigned before any StaticResource call here.
		/// </summary>
		private void InitializeComponent()
		{
			var flipBoolean = new BooleanNegationConverter();
			Resources = new ResourceDictionary();
			Resources.Add("BehaviorRatingToColorConverter", new BehaviorRatingToColorConverter());
			Resources.Add("FlipBoolean", flipBoolean);

			SetValue(ViewModelLocator.AutowireViewModelProperty, true);
			this.SetBinding(Page.TitleProperty, "PageTitle");

			var rootGrid = new Grid();

			var mainLayout = new StackLayout
			{
				Padding = new Thickness(10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var syncingLabel = new Label
			{
				Text = "Syncing...",
				FontSize = 15,
				TextColor = StaticResource<Color>("LicensePageTextColor"),
				HorizontalTextAlignment = TextAlignment.Center
			};
			syncingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			mainLayout.Children.Add(syncingLabel);

			var busyIndicator = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
			mainLayout.Children.Add(busyIndicator);

			var contentLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var nativeLayout = new StackLayout();
			nativeLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowNativeView");

			var headerGrid = new Grid();
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });

			CustomerNamePortrait = new SRLabel
			{
				StyleId = "CustomerNamePortrait",
				FontAttributes = FontAttributes.Bold,
				FontFamily = StaticResource<string>("BoldFont"),
				FontSize = 18,
				HeightRequest = 100,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.End,
				TextColor = StaticResource<Color>("LicenseHeaderColor")
			};
			Grid.SetColumn(CustomerNamePortrait, 0);
			Grid.SetRow(CustomerNamePortrait, 0);
			CustomerNamePortrait.SetBinding(Label.TextProperty, "CustomerName");
			headerGrid.Children.Add(CustomerNamePortrait);

			CustomerNameLandscape = new SRLabel
			{
				StyleId = "CustomerNameLandscape",
				FontAttributes = FontAttributes.Bold,
				FontFamily = StaticResource<string>("BoldFont"),
				FontSize = 18,
				HeightRequest = 100,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.Start,
				TextColor = StaticResource<Color>("LicenseHeaderColor")
			};
			Grid.SetColumn(CustomerNameLandscape, 0);
			Grid.SetRow(CustomerNameLandscape, 0);
			Grid.SetRowSpan(CustomerNameLandscape, 2);
			CustomerNameLandscape.SetBinding(Label.TextProperty, "CustomerName");
			headerGrid.Children.Add(CustomerNameLandscape);

			CustomerDetailsPortait = new Label
			{
				StyleId = "CustomerDetailsPortait",
				FontSize = 18,
				HeightRequest = 100,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.Start,
				TextColor = StaticResource<Color>("LicenseHeaderColor")
			};
			Grid.SetColumn(CustomerDetailsPortait, 0);
			Grid.SetRow(CustomerDetailsPortait, 1);
			CustomerDetailsPortait.SetBinding(Label.TextProperty, "CustomerDetailsPortrait");
			headerGrid.Children.Add(CustomerDetailsPortait);

			CustomerDetailsLandscape = new Label
			{
				StyleId = "CustomerDetailsLandscape",
				FontSize = 18,
				HeightRequest = 100,
				HorizontalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.Start,
				TextColor = StaticResource<Color>("LicenseHeaderColor")
			};
			Grid.SetColumn(CustomerDetailsLandscape, 1);
			Grid.SetRow(CustomerDetailsLandscape, 0);
			Grid.SetRowSpan(CustomerDetailsLandscape, 2);
			CustomerDetailsLandscape.SetBinding(Label.TextProperty, "CustomerDetailsLandscape");
			headerGrid.Children.Add(CustomerDetailsLandscape);

			BarcodeScrollView = new ScrollView { StyleId = "BarcodeScrollView" };
			Grid.SetColumn(BarcodeScrollView, 1);
			Grid.SetRowSpan(BarcodeScrollView, 2);

			var barcodeLayout = new StackLayout();

			CustomerInfo = new Entry
			{
				StyleId = "CustomerInfo",
				IsVisible = false
			};
			CustomerInfo.SetBinding(Entry.TextProperty, "CustomerInfo");
			barcodeLayout.Children.Add(CustomerInfo);

			var barcodeImage = new ZXingBarcodeImageView
			{
				BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
				HeightRequest = 75,
				BindingContext = CustomerInfo,
				BarcodeOptions = new EncodingOptions { Width = 200, Height = 200 }
			};
			barcodeImage.SetBinding(ZXingBarcodeImageView.BarcodeValueProperty, "Text");
			barcodeLayout.Children.Add(barcodeImage);

			BarcodeScrollView.Content = barcodeLayout;
			headerGrid.Children.Add(BarcodeScrollView);

			var showQRCodeButton = new Button
			{
				HeightRequest = 200,
				WidthRequest = 200,
				BackgroundColor = Color.Transparent
			};
			Grid.SetColumn(showQRCodeButton, 1);
			Grid.SetRowSpan(showQRCodeButton, 2);
			showQRCodeButton.SetBinding(Button.CommandProperty, "ShowQRCodeCommand");
			headerGrid.Children.Add(showQRCodeButton);

			nativeLayout.Children.Add(headerGrid);

			WaterfowlBlindsButton = new Button
			{
				StyleId = "WaterfowlBlindsButton",
				HeightRequest = 44,
				TextColor = StaticResource<Color>("PrimaryButtonTextColor"),
				BackgroundColor = StaticResource<Color>("PrimaryButtonBackgroundColor")
			};
			WaterfowlBlindsButton.SetBinding(Button.TextProperty, "LicensesButtonText");
			WaterfowlBlindsButton.SetBinding(Button.CommandProperty, "ToggleWaterfowlBlinds");
			nativeLayout.Children.Add(WaterfowlBlindsButton);

			var licensesList = new ListView(ListViewCachingStrategy.RetainElement)
			{
				Margin = new Thickness(0),
				HasUnevenRows = true,
				SelectionMode = ListViewSelectionMode.None,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				ItemTemplate = new DataTemplate(LoadLicenseTemplate)
			};
			Grid.SetRow(licensesList, 3);
			licensesList.SetBinding(VisualElement.IsVisibleProperty, "ShowingLicenses");
			licensesList.SetBinding(ListView.ItemsSourceProperty, "AllLicenses");
			licensesList.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListPageItemBackgroundColor");
			nativeLayout.Children.Add(licensesList);

			var waterfowlBlindsList = new ListView(ListViewCachingStrategy.RetainElement)
			{
				Margin = new Thickness(0),
				HasUnevenRows = true,
				SelectionMode = ListViewSelectionMode.None,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				ItemTemplate = new DataTemplate(LoadWaterfowlBlindTemplate)
			};
			Grid.SetRow(waterfowlBlindsList, 3);
			waterfowlBlindsList.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowingLicenses", converter: flipBoolean));
			waterfowlBlindsList.SetBinding(ListView.ItemsSourceProperty, "WaterfowlBlinds");
			waterfowlBlindsList.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListPageItemBackgroundColor");
			nativeLayout.Children.Add(waterfowlBlindsList);

			contentLayout.Children.Add(nativeLayout);

			var licenseWebView = new CustomWebView
			{
				BackgroundColor = Color.Gray,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			licenseWebView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowNativeView", converter: flipBoolean));
			licenseWebView.SetBinding(WebView.SourceProperty, "LicenseSource");
			contentLayout.Children.Add(licenseWebView);

			mainLayout.Children.Add(contentLayout);

			var syncButton = new Button
			{
				Text = "Sync",
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 44,
				BackgroundColor = StaticResource<Color>("PrimaryButtonBackgroundColor"),
				TextColor = StaticResource<Color>("PrimaryButtonTextColor")
			};
			syncButton.SetBinding(Button.CommandProperty, "SyncCommand");
			mainLayout.Children.Add(syncButton);

			var optionsButton = new Button
			{
				Text = "Options",
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 44,
				BackgroundColor = StaticResource<Color>("PrimaryButtonBackgroundColor"),
				TextColor = StaticResource<Color>("PrimaryButtonTextColor")
			};
			optionsButton.SetBinding(Button.CommandProperty, "OptionsCommand");
			mainLayout.Children.Add(optionsButton);

			rootGrid.Children.Add(mainLayout);

			var changeNameOverlay = new StackLayout
			{
				Padding = new Thickness(0),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = new Color(0, 0, 0, 0.8)
			};
			changeNameOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsChangingName");

			var changeNameBox = new StackLayout
			{
				Padding = new Thickness(0),
				Spacing = 10,
				Margin = new Thickness(40),
				BackgroundColor = StaticResource<Color>("DashboardButtonBoxColor"),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			var changeNameTitle = new Label
			{
				Text = "Change Label",
				TextColor = StaticResource<Color>("DashboardButtonTitleColor"),
				FontSize = 20,
				HeightRequest = 40,
				BackgroundColor = StaticResource<Color>("DashboardButtonTitleBackgroundColor"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			changeNameBox.Children.Add(changeNameTitle);

			var licenseLabelEntry = new Entry
			{
				Margin = new Thickness(20, 20, 20, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			licenseLabelEntry.SetBinding(Entry.TextProperty, "CurrentLicense.licenseLabel");
			changeNameBox.Children.Add(licenseLabelEntry);

			var saveButton = new Button
			{
				Text = "Save",
				Margin = new Thickness(20),
				HeightRequest = 44,
				BackgroundColor = StaticResource<Color>("PrimaryButtonBackgroundColor"),
				TextColor = StaticResource<Color>("PrimaryButtonTextColor")
			};
			saveButton.SetBinding(Button.CommandProperty, "SaveNameCommand");
			changeNameBox.Children.Add(saveButton);

			changeNameOverlay.Children.Add(changeNameBox);
			rootGrid.Children.Add(changeNameOverlay);

			var fullPageMessage = new FullPageMessageView();
			fullPageMessage.SetBinding(VisualElement.IsVisibleProperty, "ShowingFullPageMessage");
			rootGrid.Children.Add(fullPageMessage);

			Content = rootGrid;
		}

        /// <summary>
        /// Creates the cell template that shows a license's description and duration.
        /// </summary>
        /// <returns>The license cell template.</returns>
        private DataTemplate CreateLicenseTemplate()
        {
            // The factory runs for each cell the list creates, so every cell gets its own grid and
            // labels instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var licenseGrid = new Grid
                {
                    StyleId = "LicenseGrid",
                    Margin = new Thickness(8)
                };
                // Two Auto rows size to the title and the duration text, and HasUnevenRows on the
                // list lets each cell take that height.
                licenseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                licenseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // If "BoldFont" is absent, the cast yields null and the default font applies; a
                // non-string value throws InvalidCastException.
                var licenseTitleLabel = new Label
                {
                    StyleId = "LicenseTitleLabel",
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindResource("BoldFont"),
                    FontSize = 18
                };
                Grid.SetRow(licenseTitleLabel, 0);
                // Bindings resolve against the cell's item, one entry of the view model's
                // AllLicenses.
                licenseTitleLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                // A dynamic resource stays tied to its key, so replacing the colour later
                // recolours existing cells; the font above is read only once.
                licenseTitleLabel.SetDynamicResource(Label.TextColorProperty, "LicenseTitleTextColor");
                licenseGrid.Children.Add(licenseTitleLabel);

                // No font family is set, so the duration uses the platform's default font.
                var licenseDurationLabel = new Label
                {
                    FontSize = 17
                };
                Grid.SetRow(licenseDurationLabel, 1);
                licenseDurationLabel.SetBinding(Label.TextProperty, new Binding("Duration"));
                licenseDurationLabel.SetDynamicResource(Label.TextColorProperty, "LicenseDetailsTextColor");
                licenseGrid.Children.Add(licenseDurationLabel);

                // ListView item templates must produce a Cell, so the grid is wrapped in a
                // ViewCell.
                return new ViewCell { View = licenseGrid };
            });
        }

        /// <summary>
        /// Looks up a resource on the page first and then on the application.
        /// </summary>
        /// <param name="key">Resource key.</param>
        /// <returns>The resource, or null when it is not found.</returns>
        private object FindResource(string key)
        {
            object value;
            // A page resource wins over an application resource with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;

            // Only OnPlatform<string> is unwrapped: a per-platform BoldFont yields the current
            // platform's font name, while any other value is returned as stored.
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value is OnPlatform<string> text ? (string)text : value;

            // Returning null lets callers fall back to defaults, whereas StaticResource throws
            // when a key is missing.
            return null;
        }

		private sealed partial class WaterfowlBlindTemplate
		{
			/// <summary>
			/// Builds one list cell per permit; every label binds to the cell's BindingContext, so
			/// the item must expose License plus the seven detail properties, or those rows stay
			/// blank.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();
				// Each cell gets its own name scope, because the list builds many cells and
				// registering LicenseGrid or LicenseTitleLabel twice in one scope throws.
				var nameScope = new NameScope();
				NameScope.SetNameScope(cell, nameScope);

				var licenseGrid = new Grid { Margin = new Thickness(8) };
				((INameScope)nameScope).RegisterName("LicenseGrid", licenseGrid);
				// The registered name also becomes the StyleId unless a StyleId is already set.
				if (licenseGrid.StyleId == null)
					licenseGrid.StyleId = "LicenseGrid";

				// Eight Auto rows match the title in row 0 and details in rows 1 to 7; adding a
				// detail needs another row here.
				for (int row = 0; row < 8; row++)
					licenseGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				// Colours in these cells are fixed, unlike the license cells, which follow dynamic
				// resources.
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

			/// <summary>
			/// Adds one 17-point black label, bound to path on the cell's item, at the given row.
			/// It is static and uses no template state.
			/// </summary>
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
