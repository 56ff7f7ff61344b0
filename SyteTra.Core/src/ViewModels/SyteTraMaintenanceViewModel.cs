/*
 * Backs a maintenance page whose only displayed content is the MainText heading, assigned each
 * time navigation to the page begins. The injected services are held in fields for the page's
 * lifetime; the constructor stores them without calling any.
 */
using System;

namespace SyteTra.Core.ViewModels
{
    using System;

    using SyteTra.Core.Interfaces;
    using SyteTra.Logging.Interfaces;

    using Prism.Commands;
    using Prism.Events;
    using Prism.Navigation;
    using Prism.Services;

    using Xamarin.Forms;

    public class SyteTraMaintenanceViewModel : ViewModelBase
    {
        private string mainText;
        private ILicenseService _licenseService;
        private IPermitService _permitService;
        private INotificationService _notificationService;
        private ILogService _logService;
        private INavigationService _navigationService;
        private IPageDialogService _dialogService;

        /// <summary>
        /// Notification is skipped when the text is unchanged under ordinal comparison.
        /// </summary>
        public string MainText
        {
            get
            {
                return this.mainText;
            }
            set
            {
                if (string.Equals(this.mainText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mainText = value;
                this.OnPropertyChanged(nameof(this.MainText));
            }
        }

        /// <summary>
        /// Passes the config and event services to the base; the other six are kept in fields.
        /// </summary>
        public SyteTraMaintenanceViewModel(ILicenseService licenseService, IPermitService permitService, INotificationService notificationService, IConfigService configService, ILogService logService, INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            this._licenseService = licenseService;
            this._permitService = permitService;
            this._notificationService = notificationService;
            this._logService = logService;
            this._navigationService = navigationService;
            this._dialogService = dialogService;
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Assigned on every navigation to the page; after the first, the equality check in the
            // setter makes it a no-op.
            this.MainText = "Maintinance Window";
        }
    }
}
