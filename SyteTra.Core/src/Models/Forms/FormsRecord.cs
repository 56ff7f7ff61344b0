/*
 * Holds one filled-in form and its whole lifecycle state: the identifying id and name, the
 * question data, whether and when it was sent, the send and completion URLs with their result-type
 * and error-type strings, the confirmation number, and latitude/longitude at creation and at
 * completion. Every setter compares the new value with the stored one and, only if it differs,
 * stores it and raises PropertyChanged with that property's name, so bound views refresh only on
 * real changes. Change notification uses the same lock-free handler field and single-read raise as
 * the address model.
 */
using SyteTra.Core.Services;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace SyteTra.Core.Models.Forms
{
    public class FormsRecord : INotifyPropertyChanged
    {
        private string id;
        public string Id
        {
            get { return id; }
            set
            {
                // Static string.Equals compares ordinally and accepts null on either side; null
                // and "" are treated as different, so moving between them raises a notification.
                if (string.Equals(id, value)) return;
                id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        private string formName;
        public string FormName
        {
            get { return formName; }
            set
            {
                if (string.Equals(formName, value)) return;
                formName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FormName)));
            }
        }

        private FormsData data;
        public FormsData Data
        {
            get { return data; }
            set
            {
                // FormsData does not override Equals, so this is a reference check: assigning a
                // new FormsData instance raises, but editing Questions or AdditonalData inside the
                // current instance raises nothing.
                if(Equals(data, value)) return;
                data = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Data)));
            }
        }

        private bool sent;
        public bool Sent
        {
            get { return sent; }
            set
            {
                // Sent and SentDate are independent properties here; setting Sent to true does not
                // stamp SentDate, so callers set both.
                if (sent == value) return;
                sent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Sent)));
            }
        }

        private DateTime createDate;
        public DateTime CreateDate
        {
            get { return createDate; }
            set
            {
                // DateTime.Equals compares only ticks, so two values with the same ticks but
                // different Kind count as equal and raise nothing; an unset date stays
                // DateTime.MinValue.
                if (DateTime.Equals(createDate, value)) return;
                createDate = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CreateDate)));
            }
        }

        private DateTime sentDate;
        public DateTime SentDate
        {
            get { return sentDate; }
            set
            {
                if (DateTime.Equals(sentDate, value)) return;
                sentDate = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SentDate)));
            }
        }

        private string confirmationNumber;
        public string ConfirmationNumber
        {
            get { return confirmationNumber; }
            set
            {
                if (string.Equals(confirmationNumber, value)) return;
                confirmationNumber = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConfirmationNumber)));
            }
        }

        private string sendUrl;
        public string SendUrl
        {
            get { return sendUrl; }
            set
            {
                // SendUrl, SendResultType and SendErrorType are plain strings with no validation;
                // null is a valid stored value.
                if (string.Equals(sendUrl, value)) return;
                sendUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendUrl)));
            }
        }

        private string sendResultType;
        public string SendResultType
        {
            get { return sendResultType; }
            set
            {
                if (string.Equals(sendResultType, value)) return;
                sendResultType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendResultType)));
            }
        }

        private string sendErrorType;
        public string SendErrorType
        {
            get { return sendErrorType; }
            set
            {
                if (string.Equals(sendErrorType, value)) return;
                sendErrorType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendErrorType)));
            }
        }

        private string completeUrl;
        public string CompleteUrl
        {
            get { return completeUrl; }
            set
            {
                if (string.Equals(completeUrl, value)) return;
                completeUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteUrl)));
            }
        }

        private string completeResultType;
        public string CompleteResultType
        {
            get { return completeResultType; }
            set
            {
                if (string.Equals(completeResultType, value)) return;
                completeResultType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteResultType)));
            }
        }

        private string completeErrorType;
        public string CompleteErrorType
        {
            get { return completeErrorType; }
            set
            {
                if (string.Equals(completeErrorType, value)) return;
                completeErrorType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteErrorType)));
            }
        }

        private double createLatitude;
        public double CreateLatitude
        {
            get { return createLatitude; }
            set
            {
                // Uses exact double equality: assigning NaN always raises because NaN never equals
                // itself, and an unset coordinate is 0, indistinguishable here from a real 0.0
                // reading.
                if (createLatitude == value) return;
                createLatitude = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CreateLatitude)));
            }
        }

        private double createLongitude;
        public double CreateLongitude
        {
            get { return createLongitude; }
            set
            {
                if (createLongitude == value) return;
                createLongitude = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CreateLongitude)));
            }
        }

        /// <summary>
        /// Starts as true, so a new record requires completion until cleared; assigning true to a
        /// fresh record raises no notification because nothing changed.
        /// </summary>
        private bool requireCompletion = true;
        public bool RequireCompletion
        {
            get { return requireCompletion; }
            set
            {
                if (requireCompletion == value) return;
                requireCompletion = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RequireCompletion)));
            }
        }

        private bool completed;
        public bool Completed
        {
            get { return completed; }
            set
            {
                // Completed is not tied to CompleteDate or the completion coordinates; each must
                // be set separately, and any left unset keeps its default (MinValue or 0).
                if (completed == value) return;
                completed = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Completed)));
            }
        }

        private DateTime completeDate;
        public DateTime CompleteDate
        {
            get { return completeDate; }
            set
            {
                if (DateTime.Equals(completeDate, value)) return;
                completeDate = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteDate)));
            }
        }

        private double completeLatitude;
        public double CompleteLatitude
        {
            get { return completeLatitude; }
            set
            {
                if (completeLatitude == value) return;
                completeLatitude = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteLatitude)));
            }
        }

        private double completeLongitude;
        public double CompleteLongitude
        {
            get { return completeLongitude; }
            set
            {
                if (completeLongitude == value) return;
                completeLongitude = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteLongitude)));
            }
        }

        private DateTime completeSentDate;
        public DateTime CompleteSentDate
        {
            get { return completeSentDate; }
            set
            {
                // CompleteSentDate follows the same tick-only comparison as the other dates.
                if (DateTime.Equals(completeSentDate, value)) return;
                completeSentDate = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteSentDate)));
            }
        }

        private bool debugMode;
        public bool DebugMode
        {
            get { return debugMode; }
            set
            {
                // DebugMode is stored and notified like any other flag; no logic in this class
                // reads it.
                if (debugMode == value) return;
                debugMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DebugMode)));
            }
        }

        #region INotifyChanged Implementation
        /// <summary>
        /// Marks the handler field to be skipped by serializers that honour this attribute, keeping
        /// subscribers out of any serialized record.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: each pass combines the handler into the last-read delegate and
            // attempts an Interlocked.CompareExchange swap, repeating until the value read back
            // equals the combination just built, so a concurrent change is retried rather than
            // lost.
            add
            {
                var propChanged = propertyChanged;
                PropertyChangedEventHandler newPropertyChanged;
                do
                {
                    newPropertyChanged = propChanged;
                    newPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(newPropertyChanged, value);
                    propChanged = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newPropertyChanged, propChanged);
                } while (propChanged != newPropertyChanged);
            }
            // Mirror of add using Delegate.Remove; removing an absent handler leaves the field as
            // it was, and removing the last one leaves it null.
            remove
            {
                var propChanged = propertyChanged;
                PropertyChangedEventHandler newPropertyChanged;
                do
                {
                    newPropertyChanged = propChanged;
                    newPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(newPropertyChanged, value);
                    propChanged = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newPropertyChanged, propChanged);
                } while (propChanged != newPropertyChanged);
            }
        }
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The single read into a local prevents a null call if another thread empties the
            // field after the check; handlers run synchronously on the setter's thread.
            var propertyChanged = this.propertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, eventArgs);
            }
        }
        #endregion
    }
}
