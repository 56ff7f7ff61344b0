/*
 * Describes configurable data-entry forms as plain settings with no logic. FormsConfig maps a key
 * to each Form and adds messages and redirect tokens shared by all forms. Each Form holds its
 * create and complete endpoints, result and error type names, dialog texts, history labels,
 * questions and extra data. Defaults set in the initializers stand whenever the loaded data leaves
 * a value out.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyteTra.Core.Models.Forms
{
    /// <summary>
    /// Adds no members to Question, so it behaves exactly as its base; the dropdown and condition
    /// subclasses below do the same.
    /// </summary>
    public class FormsQuestion : Question
    {
    }

    public class FormsDropdownOption : DropdownOption
    {
    }

    public class FormsCondition : Condition
    {
    }

    public class FormsConfig
    {
        public Dictionary<string, Form> FormsList { get; set; }

        /// <summary>
        /// The default text contains \n line breaks; it is replaced when the loaded data supplies
        /// its own.
        /// </summary>
        public string NotSentMessage { get; set; } = "Saved - Not Sent\nDo not re-enter. You can view and show by pressing Forms, then Your Mobile Forms History. \nReopen the app when connected: the Form Data will auto-send and return a confirmation number.";

        public string NoLicensesMessage { get; set; } = "Sorry, you cannot process a form unless you have previously downloaded your license in My Licenses.";

        /// <summary>
        /// Both redirect settings are plain string tokens rather than an enum, so a mistyped value
        /// is not caught when loading.
        /// </summary>
        public string NoLicensesRedirect { get; set; } = "STAY";

        public string SentFormRedirect { get; set; } = "GOBACK";
    }

    public class Form
    {
        public FormType FormType { get; set; }

        public bool DebugMode { get; set; }

        public string CreateUrl { get; set; }

        public string CreateResultType { get; set; }

        public string CreateErrorType { get; set; }

        public string CompleteUrl { get; set; }

        public string CompleteResultType { get; set; }

        public string CompleteErrorType { get; set; }

        public bool CaptureGPSLocationCreate { get; set; }

        public string CreateLatitudeDtoName { get; set; }

        public string CreateLongitudeDtoName { get; set; }

        public bool ShowFirstTimeMessage { get; set; }

        public string FirstTimeTitle { get; set; }

        public string FirstTimeMessageText { get; set; }

        public string FirstTimeCancelButtonText { get; set; } = "No";

        public string FirstTimeCancelButtonAction { get; set; }

        public string FirstTimeAcceptButtonText { get; set; } = "Yes";

        /// <summary>
        /// Spelled FristTime, unlike its siblings; data bound by property name must use this exact
        /// spelling to reach it.
        /// </summary>
        public string FristTimeAcceptButtonAction { get; set; }

        /// <summary>
        /// The only flag here that defaults to true; every other bool starts false.
        /// </summary>
        public bool StoreAndForwardEnabled { get; set; } = true;

        public bool RequireCompletion { get; set; }

        public string CompleteButtonText { get; set; }

        public string CompletedHistoryLabel { get; set; } = "Completed";

        public string CompleteSentHistoryLabel { get; set; } = "Complete Sent";

        public string ConfirmationNumberHistoryLabel { get; set; } = "Conf Number";

        public bool ShowCompleteButtonWarning { get; set; }

        public string CompleteButtonWarningTitle { get; set; }

        public string CompleteButtonWarningText { get; set; }

        public string CompleteButtonWarningCancelButtonText { get; set; } = "No";

        public string CompleteButtonWarningCancelButtonAction { get; set; }

        public string CompleteButtonWarningAcceptButtonText { get; set; } = "Yes";

        public string CompleteButtonWarningAcceptButtonAction { get; set; }

        public string CompleteNotSentWarningTitle { get; set; }

        public string CompleteNotSentWarningText { get; set; }

        public string CompleteFailedWarningTitle { get; set; }

        public string CompleteFailedWarningText { get; set; }

        public string ConfirmationNumberDescription { get; set; } = "Confirmation Number";

        /// <summary>
        /// Starts as an empty string rather than null, as does NoWebConnectionMessage.
        /// </summary>
        public string SentDetailMessage { get; set; } = "";

        public string NoWebConnectionMessage { get; set; } = "";

        public bool CaptureCurrentDateComplete { get; set; }

        public string CompleteLatitudeDtoName { get; set; }

        public string CompleteLongitudeDtoName { get; set; }

        public string Addr1DtoName { get; set; }

        public string Addr2DtoName { get; set; }

        public string CityDtoName { get; set; }

        public string ZipDtoName { get; set; }

        public string Plus4DtoName { get; set; }

        public bool CaptureCurrentDate { get; set; }

        public bool RequireLicense { get; set; }

        public string PageTitle { get; set; }

        public string BackgroundImage { get; set; }

        public List<FormsQuestion> Questions { get; set; }

        /// <summary>
        /// Created empty so errors can be added without a null check; Questions, AdditionalData,
        /// BarButtons and NumberBuckets start null instead.
        /// </summary>
        public List<FormError> ErrorList { get; set; } = new List<FormError>();

        public List<AdditionalDataElement> AdditionalData { get; set; }

        /// <summary>
        /// Set independently of BarButtons, so the flag and the list can disagree.
        /// </summary>
        public bool HasBarButtons { get; set; }

        public List<ListPageItem> BarButtons { get; set; }

        public string HistoryPageTitle { get; set; }

        public List<NumberBucket> NumberBuckets { get; set; }
    }
}
