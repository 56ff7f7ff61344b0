/*
 * A Prism view model for a tide detail page. When it is navigated to with a "location" parameter,
 * it stores that location, sets the page title and loads tide predictions for the location's
 * Description through AppUtilities.GetTideStationData. The predictions are exposed as ItemList for
 * binding, and IsBusy stops a load from starting while another is running. An error message is
 * shown when the fetch throws or returns nothing.
 */
using System;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using SyteTra.Logging.Interfaces;
using System.Collections.Generic;
using SyteTra.Core.Models;
using System.Linq;
using System.Collections.ObjectModel;
using static SyteTra.Core.CoreApp;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraTidesDetailPageViewModel : ViewModelBase
	{
        string LOG_SOURCE = "TIDE_DETAIL";

        INavigationService _navigationService;
        IPageDialogService _dialogService;

        ILogService _logService;

        private ILocationViewModel locationViewModel;
        public ILocationViewModel LocationViewModel
        {
            get { return locationViewModel; }
            set
            {
                if (Equals(locationViewModel, value))
                {
                    return;
                }
                locationViewModel = value;
                OnPropertyChanged(nameof(LocationViewModel));
            }
        }

        /// <summary>
        /// Set once to today's date when the object is built; the setter is private and nothing
        /// here changes it later.
        /// </summary>
        private DateTime todaysDate = DateTime.Today;
        public DateTime TodaysDate
        {

            get { return todaysDate; }
            private set
            {
                if (todaysDate == value)
                {
                    return;
                }
                todaysDate = value;
                OnPropertyChanged(nameof(TodaysDate));
            }
        }


        private ObservableCollection<TidePrediction> itemList;
        public ObservableCollection<TidePrediction> ItemList
        {
            get { return itemList; }
            set
            {
                if (Equals(itemList, value))
                {
                    return;
                }
                itemList = value;
                OnPropertyChanged(nameof(ItemList));
            }
        }

        public SyteTraTidesDetailPageViewModel(IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
          : base(configService, eventAggregator)
        {
            _navigationService = navigationService;
            _dialogService = dialogService;
			_logService = logService;
            // Returns to the previous page.
            FullPageMessageButtonCommand = new DelegateCommand(async () => await _navigationService.GoBackAsync());
            _logService.Track(LOG_SOURCE, "Tides Detail Page", null);
        }


        async Task LoadTideData()
        {
            List<TidePrediction> TideList = new List<TidePrediction>();

            // A second call while a load is in progress returns at once, so only one request runs
            // at a time.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                TideList = await AppUtilities.GetTideStationData(LocationViewModel.Description);
            }
            catch (Exception)
            {
                ShowPrimaryErrorMessage();
            }
            finally
            {
                // Clearing IsBusy in finally lets later loads run even after the fetch throws.
                IsBusy = false;
            }


            // A null or empty result leaves the current ItemList as it is.
            if (TideList != null && TideList.Any())
            {
                // A new collection is assigned rather than filled in place, so the ItemList setter
                // raises its change notification.
                ItemList = new ObservableCollection<TidePrediction>(TideList);
            }
            else
            {
                ShowPrimaryErrorMessage();
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without a "location" key, nothing loads and the title stays unset.
            if (parameters.ContainsKey("location"))
            {
                // The cast throws InvalidCastException if the value is not an ILocationViewModel.
                LocationViewModel = (ILocationViewModel)parameters["location"];
                PageTitle = "Today's Tides";
                await LoadTideData();
            }
        }

	}
}
