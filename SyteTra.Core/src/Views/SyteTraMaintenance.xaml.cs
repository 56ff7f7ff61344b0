/*
 * Shows a scheduled-maintenance notice as a centered stack of labels, titled from PageTitle on a
 * Prism-autowired view model.
 */
using SyteTra.Core.Converters;
using System.Reflection;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Views
{
    [XamlFilePath("Views/SyteTraMaintenance.xaml")]
	public partial class SyteTraMaintenance : ContentPageBase
	{
		public SyteTraMaintenance()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Loads the XAML at runtime when a provider supplies it; otherwise builds the same tree in
		/// code.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof (SyteTraMaintenance).GetTypeInfo().Assembly.GetName(), ResourcePath = "Views/SyteTraMaintenance.xaml", Instance = this }))
                    {
                        __InitComponentRuntime();
                        return;
                    }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null)
            {
                __InitComponentRuntime();
                return;
            }
            var Page1_cs__BindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension();
            var FlipBoolean = new BooleanNegationConverter();
            var Page1_cs__ResourceDictionary = new global::Xamarin.Forms.ResourceDictionary();
            var MaintenanceLabel = new global::Xamarin.Forms.Label();
            var NoDataLabel = new global::Xamarin.Forms.Label();
            var Label = new global::Xamarin.Forms.Label();
            var LoadingLabel = new global::Xamarin.Forms.Label();
            var YetAnotherItemsSeparatorLabel = new global::Xamarin.Forms.Label();
            var StackLayout = new global::Xamarin.Forms.StackLayout();
            var Page1_cs = this;
            var ___nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope ((global::Xamarin.Forms.BindableObject) Page1_cs) ?? new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope ((global::Xamarin.Forms.BindableObject) Page1_cs, ___nameScope);
            Page1_cs.Resources = Page1_cs__ResourceDictionary;
            Page1_cs__ResourceDictionary.Add("FlipBoolean", FlipBoolean);
            Page1_cs.SetValue(global::Prism.Mvvm.ViewModelLocator.AutowireViewModelProperty, true);
            Page1_cs__BindingExtension.Path = "PageTitle";
            var Page1_cs__BindingExtension_Result = ((IMarkupExtension<global::Xamarin.Forms.BindingBase>) Page1_cs__BindingExtension).ProvideValue (null);
            Page1_cs.SetBinding(global::Xamarin.Forms.Page.TitleProperty, Page1_cs__BindingExtension_Result );
            Page1_cs.Resources = Page1_cs__ResourceDictionary;
            StackLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            StackLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            StackLayout.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 300d);
            MaintenanceLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "Maintenance");
            MaintenanceLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            MaintenanceLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			var maintenanceFontSizeConverter = new global::Xamarin.Forms.FontSizeConverter();
			var maintenanceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			var maintenanceTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (new object[] { MaintenanceLabel, StackLayout, Page1_cs }, global::Xamarin.Forms.Label.FontSizeProperty, ___nameScope);
			maintenanceServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), maintenanceTargetProvider);
			maintenanceServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), maintenanceTargetProvider);
			global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver namespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
			namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
			namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			namespaceResolver.Add("local", "clr-namespace:SyteTra.Core");
			namespaceResolver.Add("prism", "clr-namespace:Prism.Mvvm;assembly=Prism.Forms");
			namespaceResolver.Add("conv", "clr-namespace:SyteTra.Core.Converters");
			namespaceResolver.Add("controls", "clr-namespace:SyteTra.Core.Controls");
			maintenanceServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver (namespaceResolver,  typeof (SyteTraMaintenance).GetTypeInfo().Assembly));
			maintenanceServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider (new global::Xamarin.Forms.Xaml.XmlLineInfo (25, 6)));
			MaintenanceLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter) maintenanceFontSizeConverter).ConvertFromInvariantString ("48", maintenanceServiceProvider));
            MaintenanceLabel.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, (double)20);
            MaintenanceLabel.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"));
            StackLayout.Children.Add(MaintenanceLabel);
            NoDataLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "We're undergoing a bit of scheduled maintenance.");
            NoDataLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            NoDataLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			var noDataFontSizeConverter = new global::Xamarin.Forms.FontSizeConverter();
			var noDataServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			var noDataTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (new object[] { NoDataLabel, StackLayout, Page1_cs }, global::Xamarin.Forms.Label.FontSizeProperty, ___nameScope);
			noDataServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), noDataTargetProvider);
			noDataServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), noDataTargetProvider);
			global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver namespaceResolver2 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
			namespaceResolver2.Add("", "http://xamarin.com/schemas/2014/forms");
			namespaceResolver2.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			namespaceResolver2.Add("local", "clr-namespace:SyteTra.Core");
			namespaceResolver2.Add("prism", "clr-namespace:Prism.Mvvm;assembly=Prism.Forms");
			namespaceResolver2.Add("conv", "clr-namespace:SyteTra.Core.Converters");
			namespaceResolver2.Add("controls", "clr-namespace:SyteTra.Core.Controls");
			noDataServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver (namespaceResolver2,  typeof (SyteTraMaintenance).GetTypeInfo().Assembly));
			noDataServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider (new global::Xamarin.Forms.Xaml.XmlLineInfo (33, 6)));
			NoDataLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter) noDataFontSizeConverter).ConvertFromInvariantString ("Large", noDataServiceProvider));
            NoDataLabel.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, (double)1000);
            StackLayout.Children.Add(NoDataLabel);
            Label.SetValue(global::Xamarin.Forms.Label.TextProperty, "_______________________");
            Label.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            Label.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			var separatorFontSizeConverter = new global::Xamarin.Forms.FontSizeConverter();
			var separatorServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			var separatorTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (new object[] { Label, StackLayout, Page1_cs }, global::Xamarin.Forms.Label.FontSizeProperty, ___nameScope);
			separatorServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), separatorTargetProvider);
			separatorServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), separatorTargetProvider);
			global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver namespaceResolver3 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
			namespaceResolver3.Add("", "http://xamarin.com/schemas/2014/forms");
			namespaceResolver3.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			namespaceResolver3.Add("local", "clr-namespace:SyteTra.Core");
			namespaceResolver3.Add("prism", "clr-namespace:Prism.Mvvm;assembly=Prism.Forms");
			namespaceResolver3.Add("conv", "clr-namespace:SyteTra.Core.Converters");
			namespaceResolver3.Add("controls", "clr-namespace:SyteTra.Core.Controls");
			separatorServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver (namespaceResolver3,  typeof (SyteTraMaintenance).GetTypeInfo().Assembly));
			separatorServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider (new global::Xamarin.Forms.Xaml.XmlLineInfo (38, 6)));
			Label.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter) separatorFontSizeConverter).ConvertFromInvariantString ("Medium", separatorServiceProvider));
            Label.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, (double)1000);
            StackLayout.Children.Add(Label);
            LoadingLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, " ");
            LoadingLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            LoadingLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			var loadingFontSizeConverter = new global::Xamarin.Forms.FontSizeConverter();
			var loadingServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			var loadingTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (new object[] { LoadingLabel, StackLayout, Page1_cs }, global::Xamarin.Forms.Label.FontSizeProperty, ___nameScope);
			loadingServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), loadingTargetProvider);
			loadingServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), loadingTargetProvider);
			global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver namespaceResolver4 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
			namespaceResolver4.Add("", "http://xamarin.com/schemas/2014/forms");
			namespaceResolver4.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			namespaceResolver4.Add("local", "clr-namespace:SyteTra.Core");
			namespaceResolver4.Add("prism", "clr-namespace:Prism.Mvvm;assembly=Prism.Forms");
			namespaceResolver4.Add("conv", "clr-namespace:SyteTra.Core.Converters");
			namespaceResolver4.Add("controls", "clr-namespace:SyteTra.Core.Controls");
			loadingServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver (namespaceResolver4,  typeof (SyteTraMaintenance).GetTypeInfo().Assembly));
			loadingServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider (new global::Xamarin.Forms.Xaml.XmlLineInfo (43, 6)));
			LoadingLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter) loadingFontSizeConverter).ConvertFromInvariantString ("Medium", loadingServiceProvider));
            LoadingLabel.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, (double)1000);
            StackLayout.Children.Add(LoadingLabel);
            YetAnotherItemsSeparatorLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "Sorry for the inconvenience. We'll be back up and running as fast as possible.");
            YetAnotherItemsSeparatorLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            YetAnotherItemsSeparatorLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			var apologyFontSizeConverter = new global::Xamarin.Forms.FontSizeConverter();
			var apologyServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			var apologyTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (new object[] { YetAnotherItemsSeparatorLabel, StackLayout, Page1_cs }, global::Xamarin.Forms.Label.FontSizeProperty, ___nameScope);
			apologyServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), apologyTargetProvider);
			apologyServiceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), apologyTargetProvider);
			global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver namespaceResolver5 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
			namespaceResolver5.Add("", "http://xamarin.com/schemas/2014/forms");
			namespaceResolver5.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			namespaceResolver5.Add("local", "clr-namespace:SyteTra.Core");
			namespaceResolver5.Add("prism", "clr-namespace:Prism.Mvvm;assembly=Prism.Forms");
			namespaceResolver5.Add("conv", "clr-namespace:SyteTra.Core.Converters");
			namespaceResolver5.Add("controls", "clr-namespace:SyteTra.Core.Controls");
			apologyServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver (namespaceResolver5,  typeof (SyteTraMaintenance).GetTypeInfo().Assembly));
			apologyServiceProvider.Add(typeof (global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider (new global::Xamarin.Forms.Xaml.XmlLineInfo (48, 6)));
			YetAnotherItemsSeparatorLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter) apologyFontSizeConverter).ConvertFromInvariantString ("Small", apologyServiceProvider));
            YetAnotherItemsSeparatorLabel.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, (double)1000);
            StackLayout.Children.Add(YetAnotherItemsSeparatorLabel);
            Page1_cs.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, StackLayout);
        }

        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (SyteTraMaintenance));
        }
	}
}
