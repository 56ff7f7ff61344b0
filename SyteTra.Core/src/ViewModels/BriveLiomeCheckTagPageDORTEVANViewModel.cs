/*
 * Shows the primary stored license holder's harvest tags and lets the user switch between tags
 * still open for reporting and tags already reported. Navigation starts a chain: the primary user
 * is loaded, then that customer's tags are fetched into HarvestTags, and FilteredHarvestTags is
 * rebuilt from that list whenever the available or submitted view is chosen. IsBusy is raised at
 * construction and cleared only once the tags arrive; it stays raised if no license is stored,
 * since the page then alerts and navigates back. Picking an open, unexpired tag that has a form
 * navigates to a web page for reporting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SyteTra.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using SyteTra.Core.Interfaces;
    using SyteTra.Core.Models;

    using Prism.Commands;
    using Prism.Events;
    using Prism.Navigation;
    using Prism.Services;

    using Xamarin.Forms;

    public class BriveLiomeCheckTagPageDORTEVANViewModel : ViewModelBase
    {
        /// <summary>
        /// Full tag list for the customer; it starts empty, so either filter yields an empty list
        /// before loading finishes.
        /// </summary>
        private List<HarvestTag> harvestTags = new List<HarvestTag>();
        private List<HarvestTag> filteredHarvestTags = new List<HarvestTag>();
        /// <summary>
        /// True while the available filter is applied and false for submitted; starts true to match
        /// the filter that is applied after loading.
        /// </summary>
        private bool showingAvailableTags = true;
        private StoredLicense primaryUserField;
        private DelegateCommand availableTappedCommandField;
        private DelegateCommand submittedTappedCommandField;
        private IConfigService _congigService;
        private ILicenseService _licenseService;
        private IPageDialogService _dialogService;
        private INavigationService _navigationService;
        private HarvestTag _selectedItem;
        private string customerNameField = "";

        public List<HarvestTag> HarvestTags
        {
            get
            {
                return harvestTags;
            }
            set
            {
                if (Equals(harvestTags, value)) return;
                harvestTags = value;
                OnPropertyChanged(nameof(HarvestTags));
            }
        }

        public List<HarvestTag> FilteredHarvestTags
        {
            get
            {
                return filteredHarvestTags;
            }
            set
            {
                // Equals on a List compares references, so each newly built filter result raises
                // the change notification even when it holds the same tags.
                if (Equals(filteredHarvestTags, value)) return;
                filteredHarvestTags = value;
                OnPropertyChanged(nameof(FilteredHarvestTags));
            }
        }

        public bool ShowingAvailableTags
        {
            get
            {
                return showingAvailableTags;
            }
            set
            {
                if (this.showingAvailableTags == value)
                {
                    return;
                }
                this.showingAvailableTags = value;
                this.OnPropertyChanged(nameof(this.ShowingAvailableTags));
            }
        }

        /// <summary>
        /// Null until UpdatePrimaryUser stores a result; its customerId keys both the tag lookup
        /// and the report link.
        /// </summary>
        StoredLicense PrimaryUser
        {
            get
            {
                return this.primaryUserField;
            }
            set {
                if (object.Equals(this.primaryUserField, value))
                {
                    return;
                }
                this.primaryUserField = value;
                this.OnPropertyChanged(nameof(this.PrimaryUser));
            }
        }

        public string CustomerName
        {
            get
            {
                return this.customerNameField;
            }
            set
            {
                if (string.Equals(this.customerNameField, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.customerNameField = value;
                this.OnPropertyChanged(nameof(this.CustomerName));
            }
        }

        public DelegateCommand AvailableTappedCommand
        {
            get
            {
                return this.availableTappedCommandField;
            }
            set
            {
                if (Equals(this.availableTappedCommandField, value))
                {
                    return;
                }
                this.availableTappedCommandField = value;
                this.OnPropertyChanged("AvailableTappedCommand");
            }
        }

        public DelegateCommand SubmittedTappedCommand
        {
            get
            {
                return this.submittedTappedCommandField;
            }
            set
            {
                if (Equals(this.submittedTappedCommandField, value))
                {
                    return;
                }
                this.submittedTappedCommandField = value;
                this.OnPropertyChanged("SubmittedTappedCommand");
            }
        }

        /// <summary>
        /// Stores the services and wires the two filter commands; IsBusy raised here is cleared
        /// only at the end of UpdateHarvestTags.
        /// </summary>
        public BriveLiomeCheckTagPageDORTEVANViewModel(ILicenseService licenseService, IConfigService configService, IPageDialogService dialogService, INavigationService navigationService, IEventAggregator eventAggregator)
            : base(configService, eventAggregator)
        {
            this._licenseService = licenseService;
            this._congigService = configService;
            this._dialogService = dialogService;
            this._navigationService = navigationService;

            this.PageTitle = "Harvest Tags";
            this.IsBusy = true;

            this.AvailableTappedCommand = new DelegateCommand(this.ToggleAvailableTags);
            this.SubmittedTappedCommand = new DelegateCommand(this.ToggleSubmittedTags);
        }

        /// <summary>
        /// Each call reloads the user and the tags, which also resets the view to available tags.
        /// </summary>
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            this.UpdatePrimaryUserCommand();
        }

        public HarvestTag SelectedItem {
            get
            {
                return this._selectedItem;
            }
            set
            {
                // Re-selecting the same tag does nothing.
                if (object.Equals(this._selectedItem, value))
                {
                    return;
                }
                // Null is ignored, so the field keeps the last tapped tag, which the link building
                // below reads.
                if (value ==  null)
                {
                    return;
                }
                this._selectedItem = value;
                this.OnPropertyChanged(nameof(this.SelectedItem));
                // Notched, expired or formless tags stay selected but open nothing; only a tag
                // meeting none of these leads to the report page.
                if (_selectedItem.Notched || _selectedItem.IsExpired || (!_selectedItem.FormId.HasValue))
                {
                    return;
                }

                // This assignment hits the null check above and returns, so neither the field nor
                // the binding changes.
                SelectedItem = null;
                // When the configuration has no URL under this key, no navigation happens.
                string tagPassthroughBaseUrl = _configService.GetCurrentConfiguration().GetUrl("GAMECHECKPASSTHROUGH");
                if (tagPassthroughBaseUrl != null) {
                    NavigationParameters p = new NavigationParameters();
                    string licenseNumber = _selectedItem.LicenseNumber;
                    string customerId = PrimaryUser.customerId;

                    // The base is used as is, with nothing added before the first parameter; e.g.
                    // license "L1" and customer "C9" append "licensenumber=L1&customerid=C9".
                    string url = tagPassthroughBaseUrl + "licensenumber=" + licenseNumber + "&customerid=" + customerId;
                    p.Add("url", url);

                    // Navigation is posted to the UI thread and not awaited, so the setter returns
                    // before the page opens.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this._navigationService.NavigateAsync("SyteTraWebPage?key=HarvestReportPage", p);
                    });
                }
            }
        }

        /// <summary>
        /// The async void wrapper lets the synchronous OnNavigatedTo start the load without
        /// awaiting it.
        /// </summary>
        async void UpdatePrimaryUserCommand()
        {
            await this.UpdatePrimaryUser();
        }

        public async Task UpdatePrimaryUser()
        {
            this.PrimaryUser = await this._licenseService.GetPrimaryUser();
            // With no stored license the user is told and sent back; no tags are fetched and
            // IsBusy stays true.
            if (this.PrimaryUser == null)
            {
                await this._dialogService.DisplayAlertAsync("No Stored Licenses", "You must have a license stored in order to use this feature", "OK");
                await this._navigationService.GoBackAsync();
            }
            else
            {
                // E.g. Name "N" and customerId "7" give "N (7)".
                this.CustomerName = this.PrimaryUser.Name + " (" + this.PrimaryUser.customerId + ")";
                this.UpdateHarvestTagsCommand();
            }
        }

        async void UpdateHarvestTagsCommand()
        {
            await this.UpdateHarvestTags();
        }

        public async Task UpdateHarvestTags()
        {
            // Relies on PrimaryUser being set, which UpdatePrimaryUser ensures before calling
            // here.
            this.HarvestTags = await this._licenseService.GetCustomerHarvestTagsForNativePage(this.PrimaryUser.customerId);
            // The available filter is reapplied after every load, so a submitted view switches
            // back to available.
            this.ToggleAvailableTags();
            this.IsBusy = false;
        }

        public void ToggleAvailableTags()
        {
            // Available means a deadline still in the future, a form to fill and no response yet;
            // a tag due exactly now is excluded, and a tag with neither form nor response shows in
            // neither view.
            this.FilteredHarvestTags = this.HarvestTags.Where(x => x.TagDeadline > DateTime.Now && x.FormId.HasValue && !x.FormResponseId.HasValue).ToList();
            this.ShowingAvailableTags = true;
        }

        public void ToggleSubmittedTags()
        {
            // Submitted means any tag with a response, whatever its deadline, so expired reported
            // tags still appear here.
            this.FilteredHarvestTags = this.HarvestTags.Where(x => x.FormResponseId.HasValue).ToList();
            this.ShowingAvailableTags = false;
        }
    }
}
