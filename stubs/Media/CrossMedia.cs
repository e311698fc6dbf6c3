// Stand-in for the Xam.Plugin.Media package (not served here): PickPhotoAsync asks the stand-in
// screen for a photo's file path instead of opening the phone's gallery; an empty answer cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<MediaFile> PickPhotoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new ScreenGallery();
    }

    public class ScreenGallery : IMedia
    {
        /// <summary>Set by the screen: shows the question and returns the line typed.</summary>
        public static Func<string, Task<string>> Ask;

        public async Task<MediaFile> PickPhotoAsync()
        {
            string path = await Ask("Pick a photo: type its file path (empty cancels)");
            return string.IsNullOrWhiteSpace(path) ? null : new MediaFile(path.Trim());
        }
    }
}
