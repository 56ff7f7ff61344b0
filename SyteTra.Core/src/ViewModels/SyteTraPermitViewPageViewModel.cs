/*
 * A Prism view model that shows one permit award as an inline HTML image and lets the user delete
 * it. On navigation it reads the customer id, permit type id and award from the parameters, then
 * builds the web view source from the award's image bytes. The options command opens an action
 * sheet; choosing Delete asks for confirmation, deletes through the permit service, navigates back
 * and publishes a refresh event. PermitAward must be set by OnNavigatedTo before a delete, since
 * the delete reads its OrderId.
 */
using SyteTra.Core.Events;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;
using SyteTra.Logging.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraPermitViewPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Source tag passed to the log service when the page view is tracked in the constructor.
        /// </summary>
        protected const string LOG_SOURCE = "LEQ_VIEW";

        private IPermitService _permitService;
        private ILogService _logService;

        private INavigationService _navigationService;
        private IPageDialogService _dialogService;

        #region Public Props
        private bool _isChangingName;
        public bool IsChangingName
        {
            get { return _isChangingName; }
            set
            {
                if (_isChangingName == value)
                    return;

                _isChangingName = value;
                OnPropertyChanged();
            }
        }
        private string _permitLabel;
        public string PermitLabel
        {
            get { return _permitLabel; }
            set
            {
                if (string.Equals(_permitLabel, value, StringComparison.Ordinal))
                    return;

                _permitLabel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Plain public fields, so changing them raises no change notification; they are filled in
        /// OnNavigatedTo and used with the award's OrderId as the keys of the delete call.
        /// </summary>
        public int CustomerId;
        public int PermitTypeId;
        private PermitAwardInfo _permitAward;
        public PermitAwardInfo PermitAward
        {
            get { return _permitAward; }
            set
            {
                if (object.Equals(_permitAward, value))
                    return;

                _permitAward = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Commands
        private DelegateCommand _optionsCommand;
        public DelegateCommand OptionsCommand
        {
            get { return _optionsCommand; }
            set
            {
                if (object.Equals(_optionsCommand, value))
                    return;

                _optionsCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _saveNameCommand;
        public DelegateCommand SaveNameCommand
        {
            get { return _saveNameCommand; }
            set
            {
                if (object.Equals(_saveNameCommand, value))
                    return;

                _saveNameCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion

        public SyteTraPermitViewPageViewModel(IPermitService permitService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            _permitService = permitService;
            _logService = logService;
            _navigationService = navigationService;
            _dialogService = dialogService;

            _logService.Track(LOG_SOURCE, "Permit View Page", (Dictionary<string, string>)null);

            PageTitle = "View Permit";

            IsChangingName = false;

            OptionsCommand = new DelegateCommand(OnOptionsCommand);
        }

        #region Commands Methods
        private async void OnOptionsCommand()
        {
            // A null destruction button leaves only Cancel and Delete. The result is compared with
            // the button text, so Cancel or dismissing the sheet does nothing.
            var action = await _dialogService.DisplayActionSheetAsync("Select an Option", "Cancel", null, "Delete");

            if (action == "Delete")
            {
                await ConfirmDelete();
            }
        }
        #endregion

        /// <summary>
        /// The {0} slot receives the base64 image bytes and {1} the alt text. The image is scaled
        /// to the full width of the web view.
        /// </summary>
        private string basePermitHtml = "<img src=\"data:image/png;base64,{0}\" style='width:100%' alt='{1}' />";

        private HtmlWebViewSource _permitSource;
        public HtmlWebViewSource PermitSource
        {
            get { return _permitSource; }
            set
            {
                if (object.Equals(_permitSource, value))
                    return;

                _permitSource = value;
                OnPropertyChanged();
            }
        }

        private void LoadPermitImage()
        {
            // Convert.ToBase64String throws on null, so this relies on PermitAward and its image
            // data having been set from the navigation parameters first.
            var base64 = string.Format(basePermitHtml, Convert.ToBase64String(PermitAward.PermitImageData), "Customer Permit");
            PermitSource = new HtmlWebViewSource
            {
                Html = base64
            };
        }

        private async Task ConfirmDelete()
        {
            var userYes = await _dialogService.DisplayAlertAsync("Confirm",
                                "Are you sure you want to delete this Permit?",
                                "Yes", "No");

            if (userYes)
            {
                // The delete finishes before the page is popped, and the event is published after
                // navigation back. This means subscribers refresh only once the permit is gone.
                await DeletePermit();

                // Returns to the previous page without passing any parameters back.
                await _navigationService.GoBackAsync(null, null, true);

                _eventAggregator.GetEvent<RefreshPermitsEvent>().Publish();
            }
        }

        private async Task DeletePermit()
        {
            await _permitService.DeletePermit(CustomerId, PermitTypeId, PermitAward.OrderId);
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // All three keys must be present. If any is missing, the fields keep their earlier
            // values and no image is built.
            if (parameters.ContainsKey("customerId")
                && parameters.ContainsKey("permitTypeId")
                && parameters.ContainsKey("permitAward"))
            {
                // Convert.ToInt32 accepts a boxed int or a numeric string. The cast below throws
                // if the award parameter holds another type.
                CustomerId = Convert.ToInt32(parameters["customerId"]);
                PermitTypeId = Convert.ToInt32(parameters["permitTypeId"]);
                PermitAward = (PermitAwardInfo)parameters["permitAward"];

                LoadPermitImage();
            }
        }
    }
}
