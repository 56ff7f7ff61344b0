using System.Collections.Generic;
using SyteTra.Core.Controls;
using SyteTra.Core.Converters;
using SyteTra.Core.Utilities;
using SyteTra.Core.ViewModels;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
namespace SyteTra.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyteTraLicenseViewPage : ContentPageBase
	{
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
		/// overrides an app-wide one. Throws if neither has the key, and an InvalidCastException if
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
				return (T)value;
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
	}
}
