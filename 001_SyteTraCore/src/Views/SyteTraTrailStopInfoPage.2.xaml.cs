using SyteTra.Core.Controls;
using Xamarin.Forms;

namespace SyteTra.Core.Views
{
	public partial class SyteTraTrailStopInfoPage : ContentPageBase 
	{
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
