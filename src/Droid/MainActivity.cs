/*
 * Starts the Android app by initializing Xamarin.Forms, registering ToastNotification with the
 * DependencyService and loading the shared App. The attribute has the activity handle rotation and
 * screen-size changes itself rather than being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.Toasts;
using Xamarin.Forms;

namespace DALSATRA.Droid
{
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            DependencyService.Register<ToastNotification>();
            LoadApplication(new App());
        }
    }
}
