/*
 * Defines a ProgressBar subclass that adds no members or behavior.
 */
namespace StudentApp.CustomControls
{
    public class CustomProgressBar : Xamarin.Forms.ProgressBar
    {
        public CustomProgressBar()
        {

        }
    }
}
