/*
 * Runs a barcode scanning page. Decoded results arrive through a MessagingCenter "OnScanResult"
 * message and go to ProcessScanResult. That method unsubscribes, pauses analysis and validates the
 * result. A valid result is stored and the page navigates back. On leaving, OnNavigatedFrom adds
 * the stored result to the navigation parameters under "BarcodeScannerResult". The flag properties
 * raise change notifications only when their value actually changes.
 */
using System.Threading.Tasks;
using SyteTra.Core.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using ZXing;

namespace SyteTra.Core.ViewModels
{
    public class SyteTraBarcodeScannerViewModel : ViewModelBase
    {
        bool _isTorchOn = false;
        public bool IsTorchOn
        {
            get { return _isTorchOn; }
            set
            {
                if (_isTorchOn != value)
                {
                    _isTorchOn = value;
                    // Notifying TorchButtonCommand as well makes bindings read that getter again,
                    // and each read builds a fresh command.
                    OnPropertyChanged(nameof(TorchButtonCommand));
                    OnPropertyChanged(nameof(IsTorchOn));
                }
            }
        }

        bool _isScanning = false;
        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                if (_isScanning != value)
                {
                    _isScanning = value;
                    OnPropertyChanged(nameof(IsScanning));
                }
            }
        }

        bool _isAnalyzing = false;
        public bool IsAnalyzing
        {
            get { return _isAnalyzing; }
            set
            {
                if (_isAnalyzing != value)
                {
                    _isAnalyzing = value;
                    OnPropertyChanged(nameof(IsAnalyzing));
                }
            }
        }

        bool _showActivityOverlay = false;
        public bool ShowActivityOverlay
        {
            get { return _showActivityOverlay; }
            set
            {
                if (_showActivityOverlay != value)
                {
                    _showActivityOverlay = value;
                    OnPropertyChanged(nameof(ShowActivityOverlay));
                }
            }
        }

        /// <summary>
        /// Set only after a scan passes validation. OnNavigatedFrom reads it, so it must be
        /// assigned before GoBackAsync runs.
        /// </summary>
        Result lastResult;

		#region services

        INavigationService _navigationService;
        IPageDialogService _pageDialogService;

		public SyteTraBarcodeScannerViewModel(IConfigService configService, IEventAggregator eventAggregator, INavigationService navigationService, IPageDialogService pageDialogService) : base(configService, eventAggregator)
		{
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;

            // Any sender publishing "OnScanResult" with a Result reaches this handler, which stays
            // subscribed until a result arrives or the page is left.
            MessagingCenter.Subscribe<object, Result>(this, "OnScanResult", async (sender, result) => {
                await ProcessScanResult(result);
            });

            // Scanning and analysis start enabled as soon as the view model is created, before any
            // navigation event.
            IsScanning = true;
            IsAnalyzing = true;
        }

        #endregion


        #region commands


        public DelegateCommand TorchButtonCommand
        {
            get
            {
                // Each read returns a new DelegateCommand, which flips IsTorchOn through its
                // setter so the change is notified.
                return new DelegateCommand(() => {
                    IsTorchOn = !IsTorchOn;
                });
            }
        }


        #endregion


        #region public methods


        private async Task ProcessScanResult(Result result)
        {
            // Unsubscribing before the first await means results that arrive during validation or
            // the alert start no second run.
            MessagingCenter.Unsubscribe<object, Result>(this, "OnScanResult");

            IsAnalyzing = false;

            bool isValid = await ValidateScan(result);

            if (isValid)
            {
                lastResult = result;
                // Going back fires OnNavigatedFrom, which passes lastResult on to the previous
                // page.
                await _navigationService.GoBackAsync(animated:true);
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync("Validation Failed", " ", "OK");
                // After the user closes the alert, the handler is subscribed again and analysis
                // resumes so the next result is handled.
                MessagingCenter.Subscribe<object, Result>(this, "OnScanResult", async (sender, theResult) =>
                {
                    await ProcessScanResult(theResult);
                });
                IsAnalyzing = true;
            }
        }

        protected async Task<bool> ValidateScan(Result result)
        {
            // Both updates are posted to the main thread in this order, so the overlay is shown
            // and then hidden. The method returns true without inspecting the result.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ShowActivityOverlay = true);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ShowActivityOverlay = false);

            return true;
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Unsubscribing first keeps the constructor's subscription and this one from adding a
            // second handler for the same message.
            MessagingCenter.Unsubscribe<object, Result>(this, "OnScanResult");
            MessagingCenter.Subscribe<object, Result>(this, "OnScanResult", async (sender, result) => {
                await ProcessScanResult(result);
            });
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            MessagingCenter.Unsubscribe<object, Result>(this, "OnScanResult");

            IsScanning = false;
            IsAnalyzing = false;

            // Nothing is added when no scan was accepted, so the receiving page finds no
            // "BarcodeScannerResult" key.
            if(lastResult != null)
            {
                if (parameters == null)
                    parameters = new NavigationParameters();

                parameters.Add("BarcodeScannerResult", lastResult);
            }
        }

        #endregion
    }
}
