using Xamarin.Forms;

namespace StudentApp.CustomControls
{
    /// <summary>
    /// Base page for screens with a text box at the bottom; a platform renderer can shrink such a
    /// page while the keyboard is shown.
    /// </summary>
    public class KeyboardResizingAwareContentPage : ContentPage
    {
    }
}
