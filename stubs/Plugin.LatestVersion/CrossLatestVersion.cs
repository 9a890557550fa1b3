// Stand-in for Plugin.LatestVersion, an app-store look-up: the installed version (the running
// program's) counts as the latest unless a test's own call sets StoreVersionNumber; opening the
// store only prints.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }

        Task<bool> IsUsingLatestVersion();

        Task<string> GetLatestVersionNumber();

        Task OpenAppInStore();
    }

    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new LatestVersionImplementation();

        // The version the store offers; null means the installed one. Only a test sets it.
        public static string StoreVersionNumber { get; set; }

        private class LatestVersionImplementation : ILatestVersion
        {
            public string InstalledVersionNumber
            {
                get
                {
                    var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                    return assembly.GetName().Version.ToString(3);
                }
            }

            public Task<bool> IsUsingLatestVersion()
            {
                var latest = Version.Parse(StoreVersionNumber ?? InstalledVersionNumber);
                return Task.FromResult(Version.Parse(InstalledVersionNumber) >= latest);
            }

            public Task<string> GetLatestVersionNumber()
            {
                return Task.FromResult(StoreVersionNumber ?? InstalledVersionNumber);
            }

            public Task OpenAppInStore()
            {
                Console.WriteLine($"[store] would open the app's store page (version {StoreVersionNumber ?? InstalledVersionNumber})");
                return Task.CompletedTask;
            }
        }
    }
}
