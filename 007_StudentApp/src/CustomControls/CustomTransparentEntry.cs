/*
 * Defines another Entry subclass that adds no members or behavior.
 */
namespace StudentApp.CustomControls
{
    public class CustomTransparentEntry : Xamarin.Forms.Entry
    {
        public CustomTransparentEntry()
        {

        }
    }
}
