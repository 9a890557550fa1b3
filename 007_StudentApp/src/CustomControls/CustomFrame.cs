/*
 * Defines a Frame subclass that adds no members or behavior.
 */
namespace StudentApp.CustomControls
{
    public class CustomFrame : Xamarin.Forms.Frame
    {
        public CustomFrame()
        {

        }
    }
}
