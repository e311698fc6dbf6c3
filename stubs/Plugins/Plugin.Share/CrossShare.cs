// Stand-in for the Plugin.Share package (not served here): OpenBrowser shows the address it opens
// on the stand-in screen instead of starting a browser.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareColor
    {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }
    }

    public class BrowserOptions
    {
        public ShareColor ChromeToolbarColor { get; set; }
        public ShareColor SafariBarTintColor { get; set; }
    }

    public interface IShare
    {
        Task<bool> OpenBrowser(string url, BrowserOptions options = null);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; } = new ScreenBrowser();
    }

    public class ScreenBrowser : IShare
    {
        /// <summary>The last address opened, for the screen.</summary>
        public static string LastOpened { get; private set; }
        public static event Action<string> Opened;

        public Task<bool> OpenBrowser(string url, BrowserOptions options = null)
        {
            LastOpened = url;
            Opened?.Invoke(url);
            return Task.FromResult(true);
        }
    }
}
