using System;
using System.Collections.Generic;

namespace SyteTra.Core.Models
{
    public class GameCheckConfig
    {
        /// <summary>
        /// Per configuration
        /// On-screen header text
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Per configuration
        /// A list of allowed harvestable species</summary>
        public List<Species> Species { get; set; }

        /// <summary>
        /// Indicates whether to show "Real Time Results" button or not after successfully completing the game check. 
        /// ShowResultsButton = true
        /// </summary>
        public bool ShowResultsButton { get; set; } = true;

        /// <summary>
        /// Per configuration
        /// Sets the button text for sending into a results reporting service
        /// </summary>
        public string ResultsButtonText { get; set; } = "Real Time Results";

        /// <summary>
        /// Per configuration
        /// Indicates whether to hide date picker control or not. If true, harvest date should not be sent.
        /// </summary>
        public bool RestrictHarvestDate { get; set; }

        /// <summary>
        /// Hunters use this page to access game check history
        /// Needs to be set in config to display the button. - harvest history
        /// bool ShowHistoryButton = true;
        /// </summary>
        public bool ShowHistoryButton { get; set; } = true;

        /// <summary>
        /// Per configuration
        /// Shows confirmation dialog before any final game check send event.
        /// bool ShowConfirmDialog = true;
        /// </summary>
        public bool ShowConfirmDialog { get; set; } = true;

        /// <summary>
        /// gets or sets title for the game check
        /// Harvest failed title
        /// Defaults to "Game Check Send Failed"
        /// </summary>
        public string GameCheckFailTitle { get; set; } = "Game Check Send Failed";

        /// <summary>
        /// gets or sets offline game check failed message
        /// Harvest failed message   
        /// Defaults to "We were unable to send your offline game check(s) at this time. We will try again later."
        /// </summary>
        public string OfflineGameCheckFailMessage { get; set; } = "We were unable to send your offline game check(s) at this time. We will try again later.";

        /// <summary>
        /// gets or sets the game check history button text
        /// The button that will launch harvest history page
        /// Defaults to "History"
        /// </summary>
        public string HistoryButtonText { get; set; } = "History";

        /// <summary>
        /// gets or sets the title displayed on the history page
        /// Title of the history page
        /// Defaults to "Game Check History"
        /// </summary>
        public string HistoryPageTitle { get; set; } = "Game Check History";

        /// <summary>
        /// gets or sets the license holder button title
        /// Defaults to "License Holder"
        /// </summary>
        public string LicenseHolderTitle { get; set; } = "License Holder";

        /// <summary>
        /// gets or sets the harvest date button title
        /// Defaults to "Harvest Date"
        /// </summary>
        public string HarvestDateTitle { get; set; } = "Harvest Date";

        /// <summary>
        /// Gets or sets the species button title
        /// Defaults to "Harvest Species"
        /// </summary>
        public string SpeciesDropdownTitle { get; set; } = "Harvest Species";

        /// <summary>
        /// Gets or sets the species placeholder title
        /// </summary>
        public string SpeciesPlaceholder { get; set; }

        /// <summary>
        /// gets or sets the county dropdown title
        /// Defaults to "Harvest County"
        /// </summary>
        public string CountyDropdownTitle { get; set; } = "Harvest County";

        /// <summary>
        /// gets or sets the land type dropdown title
        /// Defaults to "Land Type"
        /// </summary>
        public string LandTypeDropdownTitle { get; set; } = "Land Type";

        /// <summary>
        /// gets or sets the WMA dropdown title
        /// Defaults to "Wildlife Management Area"
        /// </summary>
        public string WMADropdownTitle { get; set; } = "Wildlife Management Area";

        /// <summary>
        /// gets or sets the DMU dropdown title
        /// Defaults to "Deer Management Unit"
        /// </summary>
        public string DMUDropdownTitle { get; set; } = "Deer Management Unit";

        /// <summary>
        /// gets or sets whether or not to include the time question.
        /// bool GetTime = false;
        /// </summary>
        public bool GetTime { get; set; }

        /// <summary>
        /// Gets or sets whether the list of species should be sorted by harvest date or not.
        /// bool SortByHarvestDate = false;
        /// </summary>
        public bool SortByHarvestDate { get; set; }

        /// <summary>
        /// Gets or sets whether harvest date should be required.
        /// bool HarvestDateRequired = true;
        /// </summary>
        public bool HarvestDateRequired { get; set; } = true;

        /// <summary>
        /// Gets or sets the message displayed to hunter after a game check was sent offline.
        /// </summary>
        public string OfflineCheckSentMessage { get; set; }

        /// <summary>
        /// Gets or sets the "Game Check Not Sent - Not Saved" message displayed to the hunter if an error occurs.
        /// "Game Check Not Saved - Not Sent.\nThere was an error submitting the game check.\nPlease try again later."
        /// </summary>
        public string ServerErrorMessage { get; set; } = "Game Check Not Saved - Not Sent.\nThere was an error submitting the game check.\nPlease try again later.";

        /// <summary>
        /// Gets or sets the "Your Game Check was not Sent" message text displayed to the user.
        /// "Thank you for submitting your harvest record. Your information has been received and will transmit when connectivity is restored. Please DO NOT resubmit this record."
        /// </summary>
        public string NotSentMessage { get; set; } = "Thank you for submitting your harvest record. Your information has been received and will transmit when connectivity is restored. Please DO NOT resubmit this record.";

        /// <summary>
        /// Gets or sets the title of the no stored licenses message displayed if they are trying to save game check without stored licenses.
        /// </summary>
        public string NoLicenseMessageTitle { get; set; } = "No Stored Licenses";

        /// <summary>
        /// Gets or sets the no stored licenses message displayed when they are trying to save game check without stored licenses.
        /// "Sorry, you cannot perform a game check unless you have previously downloaded your license in My Licenses."
        /// </summary>
        public string NoLicensesMessage { get; set; } = "Sorry, you cannot perform a game check unless you have previously downloaded your license in My Licenses.";

        /// <summary>
        /// Gets or sets the "Your Game Check has been sent" message.
        /// </summary>
        public string GameCheckSentMessage { get; set; } = "Your Game Check has been sent.";

        /// <summary>
        /// Gets or sets the game check sent title for the completion Alert.
        /// Game Check Sent
        /// </summary>
        public string GameCheckSentTitle { get; set; } = "Game Check Sent";

        /// <summary>
        /// Gets or sets the number of harvest tags to keep on device.
        /// </summary>
        public int HarvestTagMaxLength { get; set; } = 100;

        /// <summary>
        /// Gets or sets the navigation route for No stored licenses redirect.
        /// </summary>
        public string NoLicensesRedirect { get; set; } = "MyLicenses";

        /// <summary>
        /// Gets or sets the path the user should be redirect to after sending a game check.
        /// </summary>
        public string SentGameCheckRedirect { get; set; } = "GOBACK";

        /// <summary>
        /// Gets or sets the 'no longer available' form header text.
        /// </summary>
        public string NoAvailableFormHeader { get; set; } = "Form Unavailable";

        /// <summary>
        /// Gets or sets the 'no longer available' form message text.
        /// </summary>
        public string NoAvailableFormMessage { get; set; }

        /// <summary>
        /// Gets or sets whether to show the game check alert or not.
        /// </summary>
        public bool ShowGameCheckAlert { get; set; }

        /// <summary>
        /// Gets or sets the game check alert title text.
        /// </summary>
        public string GamecheckAlertTitle { get; set; }

        /// <summary>
        /// Gets or sets the game check alert message test.
        /// </summary>
        public string GamecheckAlertText { get; set; }

        /// <summary>
        /// Gets or sets the game check alert button title.
        /// </summary>
        public string GamecheckAlertButtonTitle { get; set; }

        /// <summary>
        /// Gets or sets whether or not to show the tag lookup button.
        /// </summary>
        public bool ShowTagLookup { get; set; }

        /// <summary>
        /// Gets or sets the harvest tag lookup dialog title.
        /// </summary>
        public string HarvestTagLookupTitle { get; set; }

        /// <summary>
        /// Gets or sets whether or not the harvest tags should be refreshed when the form loads.
        /// </summary>
        public bool RefreshTagsOnLoad { get; set; }

        /// <summary>
        /// Gets or sets whether or not to display the required start.
        /// </summary>
        public bool ShowRequiredAsterisk { get; set; }

        /// <summary>
        /// Gets or sets whether or not to save the duplicate tags on the device.
        /// </summary>
        public bool AllowDuplicateTags { get; set; }

        /// <summary>
        /// Gets or sets whether or not the county questions should display above the 'number of times' question.
        /// </summary>
        public bool CountyQuestionsOnTop { get; set; }

        /// <summary>
        /// Gets or sets whether to include the IP address in the save data.
        /// </summary>
        public bool SaveIPAddress { get; set; }
    }
}
