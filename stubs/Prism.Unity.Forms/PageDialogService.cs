// Stands in for Prism's page dialog service (Prism for Xamarin.Forms): alerts and action sheets through the current page.
using System.Threading.Tasks;

namespace Prism.Services
{
    internal class PageDialogService : IPageDialogService
    {
        // The licence view model reads this one's result too: true once the alert is dismissed.
        public async Task<bool> DisplayAlertAsync(string title, string message, string cancelButton)
        {
            await PageTree.CurrentPage().DisplayAlert(title, message, cancelButton);
            return true;
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return PageTree.CurrentPage().DisplayAlert(title, message, acceptButton, cancelButton);
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return PageTree.CurrentPage().DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
        }
    }
}
