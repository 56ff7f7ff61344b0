/*
 * Adds a filter string to the bindable question state, notifying through the inherited helper.
 */
using Forms9Patch;
using SyteTra.Core.Models;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace SyteTra.Core.Controls
{
    public class WMAWrapper : QuestionHelper
    {
        private string _filterValue;
        public string FilterValue
        {
            get => _filterValue;
            set
            {
                // Ordinal comparison treats a change of letter case alone as a new value, so it
                // notifies.
                if (string.Equals(_filterValue, value, StringComparison.Ordinal)) return;
                _filterValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FilterValue)));
            }
        }
    }
}
