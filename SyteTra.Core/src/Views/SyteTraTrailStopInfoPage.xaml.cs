/*
 * Builds the trail stop page in code: a details panel with a collapsible more-information section,
 * and a species checklist with a plain list and a taxonomic list, shown one at a time by
 * TaxonomyMode. Everything binds by name to a Prism-autowired view model. BoldFont and
 * cvtImageSource are read straight from the application resources, so a missing key throws during
 * construction. __InitComponentRuntime instead loads the layout from XAML and fills the same five
 * fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;
using Prism.Mvvm;
using SyteTra.Core.Converters;
using SyteTra.Core.Controls;


namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraTrailStopInfoPage : ContentPageBase
    {
        /// <summary>
        /// Set by whichever builder runs, the code-built InitializeComponent or the XAML loader.
        /// </summary>
        private Label TrailStopLabel;
        private Label LocationName;
        private Label TrailLongDescription;
        private StackLayout MoreInformation;
        private Button MoreLessInfo;

        public SyteTraTrailStopInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page in code; TaxonomyMode shows exactly one of the two checklist lists.
        /// </summary>
        private void InitializeComponent()
        {
            var flipBoolean = new BooleanNegationConverter();
            Resources = new ResourceDictionary();
            Resources.Add("FlipBoolean", flipBoolean);
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            this.SetBinding(Page.TitleProperty, "PageTitle");

            var scroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var grid = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 0,
                BackgroundColor = Color.Transparent
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var backgroundImage = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(backgroundImage, 0);
            Grid.SetRowSpan(backgroundImage, 3);
            backgroundImage.SetBinding(Image.SourceProperty,
                new Binding("PageBackgroundImage", converter: (IValueConverter)Application.Current.Resources["cvtImageSource"]));
            grid.Children.Add(backgroundImage);

            var boldFont = (string)(OnPlatform<string>)Application.Current.Resources["BoldFont"];

            // Trail stop details
            var details = new StackLayout
            {
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(6)
            };
            Grid.SetRow(details, 1);
            details.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListPageItemBackgroundColor");

            TrailStopLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 27,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            TrailStopLabel.SetBinding(Label.TextProperty, "TrailStop.Name");
            TrailStopLabel.SetDynamicResource(Label.TextColorProperty, "TitleTextColor");
            details.Children.Add(TrailStopLabel);

            var directionsButton = new Button
            {
                Text = "Directions",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                FontSize = 15
            };
            directionsButton.SetBinding(Button.CommandProperty, "PressDirectionsCommand");
            details.Children.Add(directionsButton);

            LocationName = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            LocationName.SetBinding(Label.TextProperty, "TrailStop.LocName");
            LocationName.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            details.Children.Add(LocationName);

            TrailLongDescription = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            TrailLongDescription.SetBinding(Label.TextProperty, "TrailStop.LongDescription");
            TrailLongDescription.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            details.Children.Add(TrailLongDescription);

            // More information section
            MoreInformation = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            MoreInformation.SetBinding(VisualElement.IsVisibleProperty, "ShowMoreInformation");

            var specialtiesHeader = new Label
            {
                Text = "Specialties",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            MoreInformation.Children.Add(specialtiesHeader);

            var typesOfBirds = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            typesOfBirds.SetBinding(Label.TextProperty, "TrailStop.TypesOfBirds");
            typesOfBirds.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            MoreInformation.Children.Add(typesOfBirds);

            var seasonsHeader = new Label
            {
                Text = "Best Birding Seasons",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            MoreInformation.Children.Add(seasonsHeader);

            var seasons = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            seasons.SetBinding(Label.TextProperty, "TrailStop.BestBirdingSeasons");
            seasons.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            MoreInformation.Children.Add(seasons);

            var tipsHeader = new Label
            {
                Text = "Tips",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            MoreInformation.Children.Add(tipsHeader);

            var tips = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            tips.SetBinding(Label.TextProperty, "TrailStop.Tips");
            tips.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            MoreInformation.Children.Add(tips);

            var wildlifeHeader = new Label
            {
                Text = "Other Wildlife Highlights",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            wildlifeHeader.SetBinding(VisualElement.IsVisibleProperty, "IsWildlifeHighlightsLabelVisible");
            MoreInformation.Children.Add(wildlifeHeader);

            var wildlife = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            wildlife.SetBinding(Label.TextProperty, "TrailStop.WildlifeHighlights");
            wildlife.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            var wildlifeTap = new TapGestureRecognizer();
            wildlifeTap.SetBinding(TapGestureRecognizer.CommandProperty, "PressWildlifeLinkCommand");
            wildlife.GestureRecognizers.Add(wildlifeTap);
            MoreInformation.Children.Add(wildlife);

            var floraHeader = new Label
            {
                Text = "Flora Highlights",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            floraHeader.SetBinding(VisualElement.IsVisibleProperty, "IsFloraHighlightsLabelVisible");
            MoreInformation.Children.Add(floraHeader);

            var flora = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            flora.SetBinding(Label.TextProperty, "TrailStop.FloraHighlights");
            flora.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            flora.SetBinding(VisualElement.IsVisibleProperty, "IsFloraHighlightsLabelVisible");
            MoreInformation.Children.Add(flora);

            var amenitiesHeader = new Label
            {
                Text = "Amenities",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            MoreInformation.Children.Add(amenitiesHeader);

            var amenities = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            amenities.SetBinding(Label.TextProperty, "TrailStop.Amenities");
            amenities.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            MoreInformation.Children.Add(amenities);

            var feeRequired = new Label
            {
                Text = "\nFee Required\n",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = Color.Red,
                FontFamily = boldFont
            };
            feeRequired.SetBinding(VisualElement.IsVisibleProperty, "TrailStop.FeeRequired");
            MoreInformation.Children.Add(feeRequired);

            var feeMessage = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            feeMessage.SetBinding(Label.TextProperty, "TrailStop.FeeMessage");
            feeMessage.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            feeMessage.SetBinding(VisualElement.IsVisibleProperty, "TrailStop.FeeRequired");
            var feeTap = new TapGestureRecognizer();
            feeTap.SetBinding(TapGestureRecognizer.CommandProperty, "PressFeeLinkCommand");
            feeMessage.GestureRecognizers.Add(feeTap);
            MoreInformation.Children.Add(feeMessage);

            var linkRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            var linkIntro = new Label
            {
                Text = "For hours, fees and more",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End,
                FontSize = 18
            };
            linkIntro.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            linkRow.Children.Add(linkIntro);

            var linkLabel = new Label
            {
                Text = "click here",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                FontSize = 18,
                TextColor = Color.Blue
            };
            var linkTap = new TapGestureRecognizer();
            linkTap.SetBinding(TapGestureRecognizer.CommandProperty, "PressLinkCommand");
            linkLabel.GestureRecognizers.Add(linkTap);
            linkRow.Children.Add(linkLabel);

            MoreInformation.Children.Add(linkRow);

            var ebirdHeader = new Label
            {
                Text = "eBird Hotspot",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            ebirdHeader.SetBinding(VisualElement.IsVisibleProperty, "IsEBirdLinkVisible");
            MoreInformation.Children.Add(ebirdHeader);

            var ebirdLink = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18
            };
            ebirdLink.SetBinding(Label.TextProperty, "TrailStop.EBirdLink");
            ebirdLink.SetDynamicResource(Label.TextColorProperty, "BasicTextColor");
            ebirdLink.SetBinding(VisualElement.IsVisibleProperty, "IsEBirdLinkVisible");
            var ebirdTap = new TapGestureRecognizer();
            ebirdTap.SetBinding(TapGestureRecognizer.CommandProperty, "PressEbirdLinkCommand");
            ebirdLink.GestureRecognizers.Add(ebirdTap);
            MoreInformation.Children.Add(ebirdLink);

            details.Children.Add(MoreInformation);

            MoreLessInfo = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                FontSize = 15
            };
            MoreLessInfo.SetBinding(Button.TextProperty, "MoreLessInformationButton");
            MoreLessInfo.SetBinding(Button.CommandProperty, "PressMoreLessCommand");
            MoreLessInfo.SetDynamicResource(Button.TextColorProperty, "BasicTextColor");
            details.Children.Add(MoreLessInfo);

            grid.Children.Add(details);

            // Species checklist
            var checklist = new StackLayout
            {
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5)
            };
            Grid.SetRow(checklist, 2);
            checklist.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListPageItemBackgroundColor");

            var checklistHeader = new Label
            {
                Text = "Species Checklist",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 27,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            checklistHeader.SetDynamicResource(Label.TextColorProperty, "TitleTextColor");
            checklist.Children.Add(checklistHeader);

            var checklistHint = new Label
            {
                Text = "*Click bird to check it off the list",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 15,
                FontAttributes = FontAttributes.Italic
            };
            checklistHint.SetDynamicResource(Label.TextColorProperty, "TitleTextColor");
            checklist.Children.Add(checklistHint);

            var sortRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var sortLabel = new Label
            {
                Text = "Sort by",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = boldFont
            };
            sortLabel.SetDynamicResource(Label.TextColorProperty, "TitleTextColor");
            sortRow.Children.Add(sortLabel);

            var sortPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            sortPicker.SetBinding(Picker.ItemsSourceProperty, "SortByValues");
            sortPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedSort", BindingMode.TwoWay);
            sortRow.Children.Add(sortPicker);

            checklist.Children.Add(sortRow);

            var speciesList = new ListView
            {
                Margin = new Thickness(20),
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            speciesList.SetBinding(ListView.ItemsSourceProperty, "ItemList", BindingMode.TwoWay);
            speciesList.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxonomyMode", converter: flipBoolean));
            speciesList.SetBinding(ListView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
            var itemTemplateLoader = new ItemCellTemplate();
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, speciesList, checklist, grid, scroll, this };
            itemTemplateLoader.root = this;
            speciesList.ItemTemplate = itemTemplate;
            checklist.Children.Add(speciesList);

            var taxonomyList = new ListView
            {
                Margin = new Thickness(20),
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            taxonomyList.SetBinding(ListView.ItemsSourceProperty, "ItemListTaxonomy", BindingMode.TwoWay);
            taxonomyList.SetBinding(VisualElement.IsVisibleProperty, "TaxonomyMode");
            taxonomyList.SetBinding(ListView.SelectedItemProperty, "SelectedTaxonomyItem", BindingMode.TwoWay);
            var taxonomyTemplateLoader = new TaxonomyCellTemplate();
            var taxonomyTemplate = new DataTemplate(taxonomyTemplateLoader.LoadDataTemplate);
            taxonomyTemplateLoader.parentValues = new object[] { taxonomyTemplate, taxonomyList, checklist, grid, scroll, this };
            taxonomyTemplateLoader.root = this;
            taxonomyList.ItemTemplate = taxonomyTemplate;
            checklist.Children.Add(taxonomyList);

            grid.Children.Add(checklist);

            scroll.Content = grid;
            Content = scroll;
        }

        private void __InitComponentRuntime()
        {
            // Must run before the lookups below; names exist in the page's name scope only after
            // loading.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (SyteTraTrailStopInfoPage));
            // Strings must match x:Name values in the layout, or the fields stay null.
            TrailStopLabel = global::Xamarin.Forms.NameScopeExtensions.FindByName<Label> ((global::Xamarin.Forms.Element)this, "TrailStopLabel");
            LocationName = global::Xamarin.Forms.NameScopeExtensions.FindByName<Label> ((global::Xamarin.Forms.Element)this, "LocationName");
            TrailLongDescription = global::Xamarin.Forms.NameScopeExtensions.FindByName<Label> ((global::Xamarin.Forms.Element)this, "TrailLongDescription");
            MoreInformation = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((global::Xamarin.Forms.Element)this , "MoreInformation");
            MoreLessInfo = global::Xamarin.Forms.NameScopeExtensions.FindByName<Button>((global::Xamarin.Forms.Element)this , "MoreLessInfo");
        }
    }
}
