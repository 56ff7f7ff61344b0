/*
 * Holds a question, a visibility flag and two Prism commands as bindable state, raising
 * PropertyChanged through one shared helper when a setter receives a new value. Each setter
 * compares first and returns early, so assigning an equal value raises no event.
 */
using System;
using System.ComponentModel;
using SyteTra.Core.Models;
using Prism.Commands;

namespace SyteTra.Core.Controls
{
    public class QuestionHelper : INotifyPropertyChanged
    {
        private Question _question;
        public Question Question
        {
            get => _question;
            set
            {
                // The static object.Equals handles null on either side, so setting null while
                // already null raises nothing.
                if (Equals(_question, value)) return;
                _question = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Question)));
            }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        private DelegateCommand _changedCommand;
        public DelegateCommand ChangedCommand
        {
            get => _changedCommand;
            set
            {
                if (Equals(_changedCommand, value)) return;
                _changedCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChangedCommand)));
            }
        }

        private DelegateCommand<object> _infoCommand;
        public DelegateCommand<object> InfoCommand
        {
            get => _infoCommand;
            set
            {
                if (Equals(_infoCommand, value)) return;
                _infoCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(InfoCommand)));
            }
        }

        /// <summary>
        /// Marking the backing field NonSerialized keeps subscribed handlers out of binary
        /// serialization of this object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate to a local first means a handler unsubscribed on another thread
            // between the check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            handler?.Invoke(this, eventArgs);
        }
    }
}
