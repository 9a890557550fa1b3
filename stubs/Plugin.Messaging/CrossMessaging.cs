// Stand-in for Plugin.Messaging (Xam.Plugins.Messaging): a call opens "tel:" and an e-mail
// opens "mailto:" on the device of the Xamarin.Essentials stand-in (DeviceActions.Current).
using System;
using Xamarin.Essentials;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number);
    }

    public interface IEmailTask
    {
        void SendEmail(string to, string subject, string message);
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }

        IEmailTask EmailMessenger { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new MessagingImplementation();

        private class MessagingImplementation : IMessaging, IPhoneCallTask, IEmailTask
        {
            public IPhoneCallTask PhoneDialer => this;

            public IEmailTask EmailMessenger => this;

            /// <summary>
            /// True whenever DeviceActions.Current is set in this stub, whereas the plugin asks the
            /// platform whether it can place a call.
            /// </summary>
            public bool CanMakePhoneCall => DeviceActions.Current != null;

            public void MakePhoneCall(string number)
            {
                if (string.IsNullOrWhiteSpace(number))
                {
                    throw new ArgumentNullException(nameof(number));
                }
                _ = DeviceActions.Current.OpenUriAsync(new Uri("tel:" + number.Replace(" ", "")));
            }

            public void SendEmail(string to, string subject, string message)
            {
                var uri = "mailto:" + to?.Trim();
                if (!string.IsNullOrEmpty(subject) || !string.IsNullOrEmpty(message))
                {
                    uri += "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(message ?? "");
                }
                _ = DeviceActions.Current.OpenUriAsync(new Uri(uri));
            }
        }
    }
}
