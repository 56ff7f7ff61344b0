/*
 * Shows the customer's hard cards, loaded once from the license service when the view model is
 * built, and flips a card between front and back by customer id. Closing or leaving the page sends
 * a "RotatedPortrait" message and forces the device back to portrait through a platform
 * orientation handler.
 */
using System;
using Prism.Commands;
using SyteTra.Core.Interfaces;
using Prism.Services;
using System.Collections.ObjectModel;
using SyteTra.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Acr.UserDialogs;
using SyteTra.Logging.Interfaces;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraHardCardPageViewModel : ViewModelBase
    {


        public ILicenseService _licenseService;
        public IPageDialogService _dialogService;
        public ILogService _logService;

     
        /// <summary>
        /// Starts empty so bindings have a list before LoadCards finishes. A successful load
        /// replaces this collection with a new one instead of filling it.
        /// </summary>
        private ObservableCollection<HardCard> _HardCards = new ObservableCollection<HardCard>();       


        #region COMMANDS


        private DelegateCommand _CloseCommand;
        public DelegateCommand CloseCommand
        {
            get { return _CloseCommand; }
            set { SetProperty(ref _CloseCommand, value); }
        }

        private DelegateCommand<object> _FlipCommand;
        public DelegateCommand<object> FlipCommand
        {
            get { return _FlipCommand; }
            set { SetProperty(ref _FlipCommand, value); }
        }
        #endregion

#region PROPERTIES


        public ObservableCollection<HardCard> HardCards {
            get { return _HardCards; }
            set { SetProperty(ref _HardCards, value); }
        }

        #endregion


        public SyteTraHardCardPageViewModel
        (
            ILicenseService licenseService,
            IPageDialogService dialogService,
            Interfaces.IConfigService configService,
            Prism.Events.IEventAggregator eventAggregator,
            ILogService logService
        ) : base(configService, eventAggregator)
        {
            _licenseService = licenseService;
            _dialogService = dialogService;
            _logService = logService;

            CloseCommand = new DelegateCommand(CloseView);
            FlipCommand = new DelegateCommand<object>(FlipCard);

            // Setup content for this view here
            LoadCards();
            
        }

        public override void OnNavigatedFrom(Prism.Navigation.NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Leaving the page by any route runs the same portrait reset as the close command.
            CloseView();
        }

        #region METHODS


        public void CloseView()
        {
            MessagingCenter.Send<SyteTraHardCardPageViewModel>(sender: this, message: "RotatedPortrait");
            DependencyService.Get<IOrientationHandler>().ForcePortrait();
        }

        public void FlipCard(object args)
        {
            // The command parameter must be a boxed int customer id, or the cast throws.
            int cid = (int)args;
            // Toggles ShowFront on the first card with this customer id, so when ids repeat only
            // the first match ever flips.
            HardCards.FirstOrDefault(x => x.CustomerId == cid).ShowFront = !HardCards.FirstOrDefault(x => x.CustomerId == cid).ShowFront;

            
        }

        public async Task LoadCards()
        {
            // The using block disposes the loading dialog, so it closes whether the load succeeds
            // or throws.
            using (var progressDialog = UserDialogs.Instance.Loading("Loading...", null, null, true))
            {
                try

                {
                List<HardCard> cards = await _licenseService.GetCustomerHardCards();
                // An empty result keeps the current collection rather than swapping in an empty
                // one.
                if (cards.Count > 0)
                {
                    HardCards = new ObservableCollection<HardCard>(cards);

                    

                }


                } catch (Exception e)
                {
                    // Failures are logged under HARDCARDPAGE and otherwise swallowed, so the
                    // previously shown cards stay.
                    _logService.LogHigh("HARDCARDPAGE", e.Message, e);
                }

            }
        }


        #endregion
    }
}
