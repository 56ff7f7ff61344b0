// Stand-in for Android.App (Mono.Android): the activity base class (with its intent) and the [Activity] manifest attribute.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>One screen of an Android app; the stand-in phone creates it and calls OnCreate, as Android does.</summary>
    public class Activity
    {
        public Window Window { get; } = new Window();

        /// <summary>The orientation the activity asks the phone for.</summary>
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        /// <summary>True once the activity has closed (back pressed on its first screen).</summary>
        public bool IsFinishing { get; private set; }

        /// <summary>The intent that started the activity (or the last one handed to OnNewIntent, once the activity sets it).</summary>
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>A running singleInstance activity gets the next intent for it here instead of a new activity.</summary>
        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>The phone's back key; an activity with nothing to go back to closes.</summary>
        public virtual void OnBackPressed() => Finish();

        public void Finish() => IsFinishing = true;
    }

    /// <summary>Declares an activity in the app manifest.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }
}
