// Stand-in for Xamarin.Essentials.Launcher and Share: they hand the URI or text to the
// device (DeviceActions.Current).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// This stub gives true for any absolute URI. Xamarin.Essentials instead asks the device
        /// whether an installed app can open it.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri)
        {
            return Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));
        }

        public static Task OpenAsync(string uri)
        {
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            return DeviceActions.Current.OpenUriAsync(uri);
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (string.IsNullOrEmpty(request.Text) && string.IsNullOrEmpty(request.Uri))
            {
                throw new ArgumentException("Share needs a text or a URI.");
            }
            return DeviceActions.Current.ShareAsync(request.Title, request.Text, request.Uri);
        }
    }
}
