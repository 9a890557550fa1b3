/*
 * Defines an Editor subclass that adds no members or behavior.
 */
namespace StudentApp.CustomControls
{
    public class CustomEditor : Xamarin.Forms.Editor
    {
        public CustomEditor()
        {

        }
    }
}
