using Xamarin.Forms;

namespace StudentApp.CustomControls
{
    /// <summary>
    /// Adds nothing to Label; a distinct type lets styles and renderers target it alone.
    /// </summary>
    public class CustomLabel : Label
    {
    }
}
