/*
 * Launcher activity using the splash theme; it starts MainActivity and finishes at once, and
 * NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.AppCenter.Crashes;

namespace DALSATRA.Droid
{
	[Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
	public class SplashScreen : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			StartActivity(typeof(MainActivity));
            Finish();
		}
	}
}
