// Stands in for Mono.Android: the activity types the app's Droid/ project uses.
using System;
using System.Linq;
using System.Reflection;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public void StartActivity(Type type) => Screen.Post(() => Start(type));

        /// <summary>
        /// Finish does nothing in this stub; Android's Finish closes the activity.
        /// </summary>
        public void Finish() { }

        // The phone's part: Android creates the activity and calls OnCreate.
        internal static void Start(Type type) => ((Activity)Activator.CreateInstance(type)).OnCreate(null);

        internal static Type MainLauncher(Assembly assembly) =>
            assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
    }
}
