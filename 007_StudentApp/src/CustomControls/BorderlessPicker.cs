/*
 * Defines a Picker subclass that adds no members or behavior.
 */
namespace StudentApp.CustomControls
{
    public class BorderlessPicker : Xamarin.Forms.Picker
    {
        public BorderlessPicker()
        {

        }
    }
}
