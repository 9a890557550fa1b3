/*
 * Defines a Button subclass that adds no members or behavior.
 */
namespace StudentApp.CustomControls
{
    public class CustomButton : Xamarin.Forms.Button
    {
        public CustomButton()
        {

        }
    }
}
