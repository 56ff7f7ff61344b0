/*
 * A Xamarin.Forms view for a question that holds a GPS coordinate string and offers a way to open
 * a map page. Both public properties raise a property change only when the new value differs from
 * the stored one. The constructor loads the XAML and then creates the map command, and a button
 * handler pushes a new SyteTraMapView.
 */
using System;
using SyteTra.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using SyteTra.Core.Views;
using Prism.Navigation;
using Prism.Commands;

namespace SyteTra.Core.Controls.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionGPSCoordinates : ContentView
    {
        INavigationService _navigationService;
        public string GPSCoordinatesString
        {
            get
            {
                return _gPSCoordinatesString;
            }

            set
            {
                // Ordinal comparison means a change in letter case alone counts as a new value and
                // raises a notification.
                if (string.Equals(_gPSCoordinatesString, value, StringComparison.Ordinal))
                {
                    return;
                }

                _gPSCoordinatesString = value;
                OnPropertyChanged(nameof(GPSCoordinatesString));
            }
        }

        public DelegateCommand GoToMapPageCommand
        {
            get => _goToMapPageCommand;
            set
            {
                if (Equals(_goToMapPageCommand, value))
                {
                    return;
                }
                _goToMapPageCommand = value;
                OnPropertyChanged(nameof(GoToMapPageCommand));
            }
        }

        DelegateCommand _goToMapPageCommand;

        string _gPSCoordinatesString;

        public QuestionGPSCoordinates()
        {
            InitializeComponent();
            // Assigning through the property rather than the field raises the change notification
            // for this command.
            GoToMapPageCommand = new DelegateCommand(GoToMap);
        }

        public void GoToMap()
        {
            
        }
        /// <summary>
        /// Each press builds a fresh map view and pushes it onto the navigation stack of the page
        /// hosting this view.
        /// </summary>
        public async void buttonPressed(object sender, EventArgs e)
        {
            var message = new SyteTraMapView();
            await Navigation.PushAsync(message);
        }
    }
}
