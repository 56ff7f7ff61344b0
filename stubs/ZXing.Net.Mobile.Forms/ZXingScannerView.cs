// Stand-in for ZXing.Net.Mobile.Forms ZXingScannerView (camera barcode scanner): while scanning and analysing it
// reports each text the stand-in phone's camera reads (PhoneState.Phone.Scan) as a QR code result.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        /// <summary>
        /// IsTorchOn is only stored here and nothing reads it, whereas the library's view switches
        /// the camera torch.
        /// </summary>
        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
                propertyChanged: ScanningChanged);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        // The camera is on only while scanning, so only then does the view listen to it.
        static void ScanningChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingScannerView)bindable;
            if ((bool)newValue)
                PhoneState.Phone.Scanned += view.Read;
            else
                PhoneState.Phone.Scanned -= view.Read;
        }

        void Read(string text)
        {
            if (IsScanning && IsAnalyzing)
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
        }
    }
}

namespace ZXing.Mobile
{
    /// <summary>
    /// These options are stored but never read by this stub, so they do not pace or tune any reads
    /// as they do in the library.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenAnalyzingFrames { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public bool TryHarder { get; set; }
    }
}
