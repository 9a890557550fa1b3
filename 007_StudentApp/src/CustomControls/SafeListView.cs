using Xamarin.Forms;

namespace StudentApp.CustomControls
{
    /// <summary>
    /// A ListView that a platform renderer can keep inside the safe area of the screen.
    /// </summary>
    public class SafeListView : ListView
    {
    }
}
