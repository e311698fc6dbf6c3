using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using DALSATRA.Helpers;

namespace DALSATRA
{
    public partial class App : Application
    {
        public App()
        {

            // Register the licence before InitializeComponent, because Syncfusion controls created
            // from the XAML check it when they are built.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            Utilities.DeterminePresentSession();
        }

        protected override void OnStart()
        {
            // Setup Azure Client App Center

            AppCenter.Start("android=YOUR_ANDROID_APP_SECRET;" +
                  "ios=YOUR_IOS_APP_SECRET",
                  typeof(Analytics), typeof(Crashes), typeof(Distribute));

            // Change the log level to see the exception logged to the device logs
            AppCenter.LogLevel = LogLevel.Verbose;

            // Distribute is started above with the other services, then switched off so in-app
            // update distribution stays disabled.
            Distribute.SetEnabledAsync(false);
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
