using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.ViewModels
{
    /// <summary>
    /// Base for screens that use the device position. Location permission is declared by the
    /// platform; the checks below ask its location service (IGeoLocation) whether it can be used.
    /// </summary>
    public abstract class LocationViewModelBase : ViewModelBase
    {
        private Position _currentPosition;
        public Position CurrentPosition
        {
            get { return _currentPosition; }
            set
            {
                if (_currentPosition == value) return;

                _currentPosition = value;
                OnPropertyChanged(nameof(CurrentPosition));
            }
        }

        protected LocationViewModelBase(IConfigService configService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
        }

        /// <summary>
        /// True when the platform's location service is switched on.
        /// </summary>
        public bool GetLocationEnabled()
        {
            var geoLocation = DependencyService.Get<IGeoLocation>();
            return geoLocation != null && geoLocation.IsEnabled();
        }

        /// <summary>
        /// Location may be used when the platform has a location service; otherwise the
        /// location error message is shown.
        /// </summary>
        public Task<bool> GetLocationPermission()
        {
            if (DependencyService.Get<IGeoLocation>() != null)
                return Task.FromResult(true);

            ShowLocationErrorMessage();
            return Task.FromResult(false);
        }

        /// <summary>
        /// For harvest reports, which go on without a position: no message on a refusal.
        /// </summary>
        public Task<bool> GetLocationPermissionHarvest()
        {
            return Task.FromResult(DependencyService.Get<IGeoLocation>() != null);
        }

        /// <summary>
        /// Asks once (home page), never showing a refusal.
        /// </summary>
        public Task<bool> GetLocationPermissionNoDeny()
        {
            return GetLocationPermissionHarvest();
        }
    }
}
