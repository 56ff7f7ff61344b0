// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Xamarin.Forms app.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application _application;
        List<Page> _shownPages = new List<Page>();

        /// <summary>Layout resource ids the Forms toolbar and tabs inflate from.</summary>
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>Back closes an open drawer, else goes back in the top page (a modal page that does not handle it is popped); with nothing to go back to the activity closes.</summary>
        public override void OnBackPressed()
        {
            var drawer = ShownPages().OfType<MasterDetailPage>().FirstOrDefault(p => p.IsPresented);
            if (drawer != null)
            {
                drawer.IsPresented = false;
                return;
            }
            var navigation = _application.MainPage.Navigation;
            var modal = navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    navigation.PopModalAsync();
                return;
            }
            if (!_application.MainPage.SendBackButtonPressed())
                base.OnBackPressed();
        }

        /// <summary>Makes the app the current one, starts it and shows its pages.</summary>
        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.SetCurrentApplication(application);
            Attach(application);
            application.ModalPushing += (sender, e) => Attach(e.Modal);
            application.ModalPushed += (sender, e) => UpdateShownPages();
            application.ModalPopped += (sender, e) => UpdateShownPages();
            application.PropertyChanged += OnPageChanged;
            Device.BeginInvokeOnMainThread(application.SendStart); // Android starts the activity after OnCreate
            UpdateShownPages();
        }

        /// <summary>Pages get their native side: from then on their alerts are sent and their page changes followed; web views get a web engine.</summary>
        void Attach(Element root)
        {
            root.DescendantAdded += (sender, e) => Enable(e.Element);
            Enable(root);
            foreach (var element in root.Descendants())
                Enable(element);
        }

        void Enable(Element element)
        {
            if (element is WebView web)
                WebViewEngine.Attach(web);
            if (!(element is Page page) || page.IsPlatformEnabled)
                return;
            page.IsPlatformEnabled = true;
            page.PropertyChanged += OnPageChanged;
        }

        void OnPageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == _application && e.PropertyName == "MainPage")
                Attach(_application.MainPage);
            if (e.PropertyName == "MainPage" || e.PropertyName == "CurrentPage" || e.PropertyName == "Detail")
                UpdateShownPages();
        }

        /// <summary>Pages that leave the screen disappear, pages that come on it appear, as their renderers report on Android.</summary>
        void UpdateShownPages()
        {
            var shown = ShownPages().ToList();
            foreach (var page in Enumerable.Reverse(_shownPages).Where(p => !shown.Contains(p)))
                page.SendDisappearing();
            foreach (var page in shown.Where(p => !_shownPages.Contains(p)))
                page.SendAppearing();
            _shownPages = shown;
        }

        /// <summary>The pages on screen: the top modal page (else the main page) down through drawers, navigation pages and tabs.</summary>
        IEnumerable<Page> ShownPages()
        {
            var page = _application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? _application.MainPage;
            while (page != null)
            {
                yield return page;
                if (page is MasterDetailPage masterDetail)
                {
                    if (masterDetail.Master != null)
                        yield return masterDetail.Master;
                    page = masterDetail.Detail;
                }
                else if (page is FlyoutPage flyout)
                {
                    if (flyout.Flyout != null)
                        yield return flyout.Flyout;
                    page = flyout.Detail;
                }
                else
                    page = (page as IPageContainer<Page>)?.CurrentPage;
            }
        }
    }
}
