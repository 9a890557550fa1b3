using Xamarin.Forms;

namespace StudentApp.ViewModels
{
    /// <summary>
    /// The row colours of the account list, set once in the static constructor.
    /// </summary>
    public partial class SwitchAccountListViewModel
    {
        Color _myColor;

        public static Color ColorSelected { get; private set; }
        public static Color ColorUnselected { get; private set; }
    }
}
