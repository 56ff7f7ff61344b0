// Stand-in for Acr.UserDialogs (loading indicator and alert dialogs): the loading text goes to the
// stand-in phone (Phone.Loading); alerts and confirmations go through the current page's DisplayAlert,
// the same way as page alerts, so the phone shows and answers them.
using System;
using System.Linq;
using System.Threading.Tasks;
using PhoneState;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    public interface IProgressDialog : IDisposable
    {
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title, MaskType? maskType = null) => Phone.Loading = title ?? "";

        public void HideLoading() => Phone.Loading = null;

        public IProgressDialog Loading(string title, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
                ShowLoading(title, maskType);
            return new ProgressDialog(this);
        }

        public void Alert(string message, string title = null, string okText = "OK") => AlertAsync(message, title, okText);

        public Task AlertAsync(string message, string title = null, string okText = "OK") =>
            CurrentPage().DisplayAlert(title, message, okText);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = "OK", string cancelText = "Cancel") =>
            CurrentPage().DisplayAlert(title, message, okText, cancelText);

        // The page the user sees: top modal page first, then down through drawer and navigation pages.
        static Page CurrentPage()
        {
            var page = Application.Current.MainPage;
            var modal = page.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
                page = modal;
            while (true)
            {
                if (page is MasterDetailPage masterDetail && masterDetail.Detail != null)
                    page = masterDetail.Detail;
                else if (page is FlyoutPage flyout && flyout.Detail != null)
                    page = flyout.Detail;
                else if (page is NavigationPage navigation && navigation.CurrentPage != null)
                    page = navigation.CurrentPage;
                else
                    return page;
            }
        }

        class ProgressDialog : IProgressDialog
        {
            readonly UserDialogs _dialogs;
            public ProgressDialog(UserDialogs dialogs) => _dialogs = dialogs;
            public void Dispose() => _dialogs.HideLoading();
        }
    }
}
