/*
 * Loads the stored scan history into a bindable collection each time the page is navigated to, and
 * exposes a flag saying whether any history exists.
 */
using SyteTra.Core.Models.Realm;
using SyteTra.Core.Interfaces;
using Prism.Events;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Models;

namespace SyteTra.Core.ViewModels
{
	public class SyteTraBarcodeScannerActivityPageViewModel: ViewModelBase
	{
		
		private INavigationService _navigationService;
		private ILogService _logService;
		private IRealmServices _realmService;
		
		/// <summary>
		/// Source tag passed with the tracking call in the constructor.
		/// </summary>
		private string LOG_SOURCE = "SCANACTIVITY";
		
		private bool _hasActivity;
		
		public bool HasActivity
		{
			get { return _hasActivity; }
			private set
			{
				if (_hasActivity == value)
					return;
				_hasActivity = value;
				OnPropertyChanged();
			}
		}
		
		private ObservableCollection<ScannedCustomer> _scannedCustomers;
		
		public ObservableCollection<ScannedCustomer> ScannedCustomers { 
			get{return _scannedCustomers;} 
			private set {
				if (Equals(_scannedCustomers, value))
					return;
				_scannedCustomers = value;
				OnPropertyChanged();
			}
		}
		
		public SyteTraBarcodeScannerActivityPageViewModel(IConfigService configService, IEventAggregator eventAggregator, INavigationService navigationService, ILogService logService, IRealmServices realmService)
			: base(configService, eventAggregator)
		{
			_navigationService = navigationService;
			_logService = logService;
			_realmService = realmService;
			_logService.Track(LOG_SOURCE, "Scan Activity Page");
			PageTitle = "My Scan Activity (Last 30 Days)";
		}
		
		public override void OnNavigatedTo(NavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// A new collection is built and assigned on every visit rather than filled in place,
			// so the reference check in the setter always passes and a change notification is
			// raised for the fresh history.
			ScannedCustomers = new ObservableCollection<ScannedCustomer>(_realmService.GetHistory());
			// Evaluated after the collection is assigned; an empty history gives false.
			HasActivity = ScannedCustomers.Any();
		}
	}
}
