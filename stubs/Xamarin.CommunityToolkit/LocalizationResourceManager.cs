// Stand-in for Xamarin.CommunityToolkit's LocalizationResourceManager (the package is not served
// here): looks each text up in the app's ResourceManager under CurrentCulture, and on a change of
// culture tells every binding to it (TranslateExtension) to read its text again.
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        private ResourceManager resourceManager;
        private CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resource)
        {
            resourceManager = resource;
        }

        public void Init(ResourceManager resource, CultureInfo initialCulture)
        {
            resourceManager = resource;
            CurrentCulture = initialCulture;
        }

        /// <summary>
        /// The text stored under the key for CurrentCulture (with the resources' own fallback), or
        /// null when no culture has it.
        /// </summary>
        public string this[string text] => resourceManager.GetString(text, currentCulture);

        /// <summary>
        /// Also becomes the thread's culture, so texts read straight from the resources and dates
        /// formatted with the current culture follow the chosen language. A null name in the
        /// change notice refreshes every bound text, indexer included.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                currentCulture = value;
                CultureInfo.CurrentCulture = value;
                CultureInfo.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentCulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }
    }
}
