// Stand-in for Plugin.Segmented's SegmentedControlOption (the package is not served here): one
// segment of a SegmentedControl, with its text.
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    public class SegmentedControlOption : Element
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption), string.Empty);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
