// Stand-in for Xamarin.Essentials.FilePicker and MediaPicker: the device (DeviceActions.Current)
// names the chosen file, which the app then reads from disk.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public static class FilePicker
    {
        /// <summary>
        /// This stub takes no PickOptions, so the choice can't be limited to given file types as it
        /// can in Xamarin.Essentials.
        /// </summary>
        public static async Task<FileResult> PickAsync()
        {
            var path = await DeviceActions.Current.PickFileAsync("Pick a file", false);
            return path == null ? null : new FileResult(path);
        }
    }

    public static class MediaPicker
    {
        public static async Task<FileResult> PickPhotoAsync()
        {
            var path = await DeviceActions.Current.PickFileAsync("Pick a photo", true);
            return path == null ? null : new FileResult(path);
        }
    }
}
