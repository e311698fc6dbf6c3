// Stands in for the phone's launcher (linked into src/Droid as its Main): takes Name=value
// arguments into the app's settings store, then starts the MainLauncher activity, as Android does.
using System.Linq;
using Plugin.Settings;
using Xamarin.Forms.Platform.Android;

static class Launcher
{
    static void Main(string[] args)
    {
        foreach (var arg in args.Where(a => a.Contains('=')))
            CrossSettings.Current.AddOrUpdateValue(arg.Substring(0, arg.IndexOf('=')), arg.Substring(arg.IndexOf('=') + 1));
        Screen.Launch(typeof(Launcher).Assembly);
    }
}
