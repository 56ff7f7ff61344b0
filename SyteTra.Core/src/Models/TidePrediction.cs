/*
 * Holds one tide reading and exposes read-only display strings for its height and time.
 */
using System;
using System.ComponentModel;

namespace SyteTra.Core.Models
{
    public class TidePrediction : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public double waterHeight
        {
            set; get;
        }

        public DateTime time
        {
            set; get;
        }

        public string heightLabel
        {
            set; get;
        }

        /// <summary>
        /// Rounds to one decimal place and adds a unit, so 3.46 becomes "3.5 Ft".
        /// </summary>
        public string getWaterHeight
        {
            get
            {
                return (Math.Round(waterHeight, 1).ToString() + " Ft");
            }
        }

        /// <summary>
        /// Uses a twelve-hour clock with no leading zero, so 14:05 gives "2:05PM" under an English
        /// culture.
        /// </summary>
        public string getTime
        {
            get { return time.ToString("h:mmtt"); }
        }

        public string getHeightLabel
        {
            get { return heightLabel; }
        }
    }
}
