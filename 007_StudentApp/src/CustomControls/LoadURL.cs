using Xamarin.Forms;

namespace StudentApp.CustomControls
{
    /// <summary>
    /// The web view the pages use for bookmarks and for quiz choices written in HTML.
    /// </summary>
    public class LoadURL : WebView
    {
    }
}
