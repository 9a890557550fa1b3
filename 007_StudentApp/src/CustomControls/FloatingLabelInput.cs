using Xamarin.Forms;

namespace StudentApp.CustomControls
{
    /// <summary>
    /// An Entry with a Title that labels the field. The title is shown as the placeholder, so the
    /// field names itself while it is empty.
    /// </summary>
    public class FloatingLabelInput : Entry
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title),
                typeof(string),
                typeof(FloatingLabelInput),
                default(string),
                propertyChanged: OnTitleChanged);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FloatingLabelInput)bindable).Placeholder = (string)newValue;
        }
    }
}
