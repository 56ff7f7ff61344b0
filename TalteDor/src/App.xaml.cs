/*
 * Configures the Xamarin.Forms app on its SyteTra base: it stores optional notification data,
 * registers two pages for navigation and sets name, assembly and start path before the base
 * registration runs.
 */
using System.Collections.Generic;
using System.Reflection;

using Xamarin.Forms;

using SyteTra.Core;
using SyteTra.Core.Interfaces;
using Prism.Unity;

using TalteDor.Views;


namespace TalteDor
{
	public partial class App : SyteTraFormsApp
	{
		public App(Dictionary<string, object> notificationData = null) : base()
		{
			this.NotificatonData = notificationData;
		}

		protected override void RegisterTypes()
		{
			Container.RegisterTypeForNavigation<TagTestPage>();
			Container.RegisterTypeForNavigation<ReportViolationPage>();

			AppName = "TalteDor";
			AppAssembly = typeof(App).GetTypeInfo().Assembly;

			// Start path nests the home page inside a navigation page inside the master-detail
			// page.
			MainPageUrl = "/MainMasterDetail/MainNavigationPage/SyteTraHomePage";

			base.RegisterTypes();
		}
			
		protected override async void OnInitialized()
		{
			InitializeComponent();
			base.OnInitialized();
		}
	}
}
