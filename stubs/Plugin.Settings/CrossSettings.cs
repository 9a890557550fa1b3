// Stand-in for Plugin.Settings (Xam.Plugins.Settings): SettingsHelper names CrossSettings.Current
// but keeps every setting in Xamarin.Essentials Preferences, so the settings object holds nothing.
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();

        private class SettingsImplementation : ISettings
        {
        }
    }
}
