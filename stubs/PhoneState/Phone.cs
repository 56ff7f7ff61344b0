// Stand-in for the phone's own state (network, GPS, storage, what the app hands to the outside).
// The stand-in phone (stubs/Device) and tests set it; the plug-in and platform stand-ins read it.
using System;
using System.Collections.Generic;
using System.IO;

namespace PhoneState
{
    public static class Phone
    {
        /// <summary>All app data (files, settings, realms) lives here; SYTETRA_DATA points it elsewhere.</summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("SYTETRA_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "sytetra-phone");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Base address of the local replacement server (SYTETRA_SERVER, else loopback port 5080).</summary>
        public static string ServerUrl =>
            Environment.GetEnvironmentVariable("SYTETRA_SERVER") ?? "http://127.0.0.1:5080";

        private static bool _isConnected = true;
        public static bool IsConnected
        {
            get => _isConnected;
            set
            {
                if (_isConnected == value) return;
                _isConnected = value;
                ConnectivityChanged?.Invoke(null, EventArgs.Empty);
            }
        }
        public static event EventHandler ConnectivityChanged;

        public static bool LocationEnabled { get; set; } = true;
        public static double Latitude { get; private set; } = 37.5407;
        public static double Longitude { get; private set; } = -77.4360;
        public static event EventHandler PositionChanged;
        public static void SetPosition(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            PositionChanged?.Invoke(null, EventArgs.Empty);
        }

        public static string DeviceId { get; set; } = "standin-0001";
        public static string Model { get; set; } = "Stand-in phone";
        public static string OsVersion { get; set; } = "9";

        /// <summary>Whether the soft keyboard is up; KeyboardChanged fires on each change.</summary>
        private static bool _keyboardVisible;
        public static bool KeyboardVisible
        {
            get => _keyboardVisible;
            set
            {
                if (_keyboardVisible == value) return;
                _keyboardVisible = value;
                KeyboardChanged?.Invoke(null, EventArgs.Empty);
            }
        }
        public static event EventHandler KeyboardChanged;

        /// <summary>Text of the loading indicator shown now, or null.</summary>
        public static string Loading { get; set; }

        /// <summary>What the app handed to the outside: URIs opened, mail drafts, calls.</summary>
        public static List<string> HandedOut { get; } = new List<string>();
        public static event Action<string> HandedOutChanged;
        public static void HandOut(string what)
        {
            HandedOut.Add(what);
            HandedOutChanged?.Invoke(what);
        }

        /// <summary>Barcode text read by the camera; the scanner view listens.</summary>
        public static event Action<string> Scanned;
        public static void Scan(string text) => Scanned?.Invoke(text);

        /// <summary>Taps on a map (the map renderer's "SendPosition").</summary>
        public static event Action<double, double> MapTapped;
        public static void TapMap(double latitude, double longitude) => MapTapped?.Invoke(latitude, longitude);
    }
}
