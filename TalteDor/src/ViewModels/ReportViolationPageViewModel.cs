/*
 * A view model for a page offering two ways to report a violation. The call command asks for
 * confirmation in a Yes/No alert before handing a tel: URI to the device. The email command opens
 * a mailto: URI with a preset subject straight away. Both commands are created once in the
 * constructor.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using Prism.Services;
using Prism.Events;
using SyteTra.Core.Interfaces;


namespace TalteDor.ViewModels
{
    public class ReportViolationPageViewModel : SyteTra.Core.ViewModels.ViewModelBase
    {
        IPageDialogService _dialogService;

        DelegateCommand _callCommand;
        public DelegateCommand CallCommand
        {
            get => _callCommand;
            private set
            {
                // Assigning the same command instance again raises no change notification.
                if (Equals(_callCommand, value)) return;
                _callCommand = value;
                RaisePropertyChanged();
            }
        }

        DelegateCommand _emailCommand;

        public DelegateCommand EmailCommand
        {
            get => _emailCommand;
            private set
            {
                if (Equals(_emailCommand, value)) return;
                _emailCommand = value;
                RaisePropertyChanged();
            }
        }

        public ReportViolationPageViewModel(IConfigService configService, IPageDialogService dialogService, IEventAggregator eventAggregator) : base(configService, eventAggregator)
        {
            _dialogService = dialogService;
            this.PageTitle = "Report Violation";

            CallCommand = new DelegateCommand(async () =>
            {
                // The alert returns true only for "Yes", so "No" leaves the dialer closed; the
                // command finishes executing before the user answers.
                if (await _dialogService.DisplayAlertAsync("Report Violation", "Are you sure you want to place the call?", "Yes", "No"))
                    Device.OpenUri(new Uri("tel:15555550100"));
            });

            EmailCommand = new DelegateCommand(() =>
            {
                Device.OpenUri(new Uri("mailto:violations@agency.example?subject=Wildlife%20Violation"));
            });
        }

        /// <summary>
        /// Adds nothing to the base refresh.
        /// </summary>
        protected override void RefreshConfig()
        {
            base.RefreshConfig();
        }
    }
}
