/*
 * Defines a SearchBar subclass that adds no members or behavior.
 */
namespace StudentApp.CustomControls
{
    public class CustomSearchBar : Xamarin.Forms.SearchBar
    {
        public CustomSearchBar()
        {

        }
    }
}
