/*
 * Configures the CyroRex app on the SyteTra Forms base: the constructor keeps optional
 * notification data, RegisterTypes sets the name, assembly and start page before calling the base
 * registration, and OnInitialized loads XAML first.
 */
using System.Collections.Generic;
using System.Reflection;
using SyteTra.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroRex
{
    public partial class App : SyteTraFormsApp
    {
        public App(Dictionary<string, object> notificationData = null)
        {
            // Stays null when the app starts without notification data.
            this.NotificatonData = notificationData;
        }

        protected override void RegisterTypes()
        {
            this.AppName = "CyroRex";
            this.AppAssembly = typeof(App).GetTypeInfo().Assembly;
            this.MainPageUrl = "/MainMasterDetail/MainNavigationPage/SyteTraHomePage";
            base.RegisterTypes();
        }

#pragma warning disable 1998
        protected override async void OnInitialized()
        {
            // The XAML components load before the base initialization runs.
            InitializeComponent();
            base.OnInitialized();
        }
#pragma warning restore 1998
    }
}
