// Stand-in for ColorPicker.Maui's ColorPicker (the package is not served here): in place of the
// touch spectrum the colour is typed (hex such as #FF8000, or a colour name) into an entry; each
// text that parses as a colour becomes PickedColor and raises PickedColorChanged.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ColorPicker.Maui
{
    public enum ColorFlowDirection
    {
        Horizontal,
        Vertical
    }

    public enum ColorSpectrumStyle
    {
        HueOnlyStyle,
        HueToShadeStyle,
        ShadeToHueStyle,
        HueToTintStyle,
        TintToHueStyle,
        TintToHueToShadeStyle,
        ShadeToHueToTintStyle
    }

    public class PickedColorChangedEventArgs : EventArgs
    {
        public PickedColorChangedEventArgs(Color oldPickedColor, Color newPickedColor)
        {
            OldPickedColor = oldPickedColor;
            NewPickedColor = newPickedColor;
        }

        public Color OldPickedColor { get; }

        public Color NewPickedColor { get; }
    }

    public class ColorPicker : ContentView
    {
        public static readonly BindableProperty PickedColorProperty =
            BindableProperty.Create(nameof(PickedColor), typeof(Color), typeof(ColorPicker), Colors.Black,
                propertyChanged: (b, o, n) => ((ColorPicker)b).PickedColorChanged?.Invoke(b, new PickedColorChangedEventArgs((Color)o, (Color)n)));

        public ColorPicker()
        {
            var entry = new Entry { Placeholder = "#RRGGBB" };
            entry.TextChanged += (s, e) =>
            {
                if (Color.TryParse(e.NewTextValue?.Trim(), out Color color))
                {
                    PickedColor = color;
                }
            };
            Content = entry;
        }

        public event EventHandler<PickedColorChangedEventArgs>? PickedColorChanged;

        public Color PickedColor
        {
            get => (Color)GetValue(PickedColorProperty);
            set => SetValue(PickedColorProperty, value);
        }

        public ColorFlowDirection ColorFlowDirection { get; set; }

        public ColorSpectrumStyle ColorSpectrumStyle { get; set; }
    }
}
