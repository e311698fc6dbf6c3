/*
 * Static helpers shared across the app: connectivity checks, toast notifications, choosing the
 * start page from the stored bearer token, a wrapper that runs server calls and turns their
 * failures into alerts, and DES encryption of strings with a key taken from Configuration.
 * CallServer ties several together: it checks IsConnected, reports being offline through Notify,
 * and on an expired session clears the token through DisposeSession, which then swaps the main
 * page via DeterminePresentSession. The connectivity and toast instances are fetched once, when
 * the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DALSATRA.Model;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Toasts;
using Xamarin.Forms;

namespace DALSATRA.Helpers
{
    public static class Utilities
    {
        #region Connectivity

        private static IConnectivity _connectivity = CrossConnectivity.Current;

        public static bool IsConnected()
        {
            return _connectivity.IsConnected;
        }

        public static async Task<bool> IsReachable(string url)
        {
            // Waits up to 5000 milliseconds for the host to answer before reporting it
            // unreachable.
            return await _connectivity.IsReachable(url, 5000);
        }

        #endregion

        #region Notifications

        private static IToastNotificator _notifier =
            DependencyService.Get<IToastNotificator>(DependencyFetchTarget.GlobalInstance);

        public static async Task<INotificationResult> Notify(string title, string description, bool clickable = false)
        {
            var toastOption = new NotificationOptions
            {
                Title = title,
                Description = description,
                IsClickable = clickable,
                ClearFromHistory =  true
            };

            return await _notifier.Notify(toastOption);
        }

        #endregion

        #region Session

        private static void NavigateToDashboard()
        {
            // Replacing MainPage discards the whole current navigation stack instead of pushing a
            // page onto it.
            Application.Current.MainPage = new Dashboard();
        }

        private static void NavigateToLoginPage()
        {
            // Login is wrapped in a NavigationPage so further pages can be pushed from it.
            Application.Current.MainPage = new NavigationPage(new Login());

        }

        public static void DeterminePresentSession()
        {
            // Any non-empty stored token counts as a live session; it is not checked against the
            // server here.
            if (Configuration.Bearer != string.Empty)
            {
                NavigateToDashboard();
                return;
            }

            NavigateToLoginPage();
        }

        public static void DisposeSession()
        {
            // Clearing the token first makes the following check always land on the login page.
            Configuration.Bearer = string.Empty;
            DeterminePresentSession();
        }

        #endregion

        #region Server calls

        /// <summary>
        /// Makes one call to the back end when connected, with the usual alerts for its failures.
        /// </summary>
        public static async Task CallServer(Func<Task> call)
        {
            try
            {
                // When offline, call is never invoked and only a toast is shown.
                if (IsConnected())
                {
                    await call();
                }
                else
                {
                    await Notify("Notice", "No Internet Connection!", false);
                }
            }
            catch (TaskCanceledException)
            {
                // Timeouts and cancellations surface as TaskCanceledException and get a fixed
                // connection message; alerts are marshalled to the main thread because the awaited
                // call may resume on another thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "Could not connect to DALSATRA server. Please try again later.", "OK");
                });
            }
            catch (UnauthorizedLoginException ex)
            {
                // Caught before the general handler; the alert reads Message, which sets
                // IsUnauthorized, and only then is the session disposed, sending the user to the
                // login page.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                    if (ex.IsUnauthorized)
                    {
                        DisposeSession();
                    }
                });
            }
            catch (Exception ex)
            {
                // Any other failure, such as PostActionBadRequestException, is shown with its own
                // message; CallServer never rethrows, so callers cannot tell success from a
                // reported failure.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                });
            }
        }

        #endregion

        #region Security

        public static string Decrypt(string stringToDecrypt)
        {
            // The same fixed 8-byte IV as in Encrypt; key and IV must both match for a round trip.
            byte[] IV = { 10, 20, 30, 40, 50, 60, 70, 80 };

            try
            {
                byte[] inputByteArray;
                // DES needs an 8-byte key, taken from the first eight characters of
                // TokenSecretKey, one byte each when ASCII; a shorter key string throws here and
                // is caught below.
                byte[] key = Encoding.UTF8.GetBytes(Configuration.TokenSecretKey.Substring(0, 8));
                var des = new DESCryptoServiceProvider();
                // Spaces are turned back into '+', since URL decoding of a Base64 value turns '+'
                // into spaces.
                inputByteArray = Convert.FromBase64String(stringToDecrypt.Replace(" ", "+"));

                using (var ms = new MemoryStream())
                {
                    var cs = new CryptoStream(ms, des.CreateDecryptor(key, IV), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock processes the last block and strips the padding before the
                    // buffer is read.
                    cs.FlushFinalBlock();
                    Encoding encoding = Encoding.UTF8;

                    return encoding.GetString(ms.ToArray());
                }
            }
            catch
            {
                // Any failure, such as bad Base64, a wrong key or bad padding, yields an empty
                // string instead of an exception.
                return string.Empty;
            }
        }

        public static string Encrypt(string stringToEncrypt)
        {
            byte[] IV = { 10, 20, 30, 40, 50, 60, 70, 80 };

            try
            {
                byte[] inputByteArray;
                byte[] key = Encoding.UTF8.GetBytes(Configuration.TokenSecretKey.Substring(0, 8));
                var des = new DESCryptoServiceProvider();
                inputByteArray = Encoding.UTF8.GetBytes(stringToEncrypt);
                using (var ms = new MemoryStream())
                {
                    var cs = new CryptoStream(ms, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    // Output is Base64 of the padded ciphertext: a 5-byte input pads to one 8-byte
                    // block, giving 12 Base64 characters, while an 8-byte input pads to 16 bytes
                    // and 24 characters.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception)
            {
                // Unlike Decrypt, failures propagate to the caller.
                throw;
            }
        }

        #endregion

        #region Analytics
        /// <summary>
        /// Static, so one list lives for the app process and is shared by every caller.
        /// </summary>
        public static List<MobileNotificationLog> ListMobileNotificationLogs = new List<MobileNotificationLog>();
        #endregion
    }
}
