/*
 * Gives a list cell a bindable SelectedBackgroundColor value, which is stored and read through the
 * Xamarin.Forms bindable property system.
 */
using Xamarin.Forms;

namespace StudentApp.CustomControls
{
    public class CustomViewCell : ViewCell
    {
        /// <summary>
        /// Defaults to Color.Default and has no change callback, so setting it runs no code in this
        /// class.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(
            propertyName: nameof(SelectedBackgroundColor),
            returnType: typeof(Color), defaultValue: Color.Default, declaringType: typeof(CustomViewCell), propertyChanged: null);

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
    }
}
