// Stand-in for Plugin.Media (Xam.Plugin.Media): picking a photo is handed on to the
// Xamarin.Essentials stand-in's MediaPicker, which asks the device for the file.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public class PickMediaOptions
    {
        // Full keeps the photo as it is; no other size is asked for.
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        private class MediaImplementation : IMedia
        {
            public bool IsPickPhotoSupported => true;

            public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var photo = await MediaPicker.PickPhotoAsync();
                return photo == null ? null : new MediaFile(photo.FullPath);
            }
        }
    }
}
