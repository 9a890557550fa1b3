// Stand-in for Plugin.InputKit's CheckBox (the package is not served here): a tap on its button
// toggles IsChecked, and each change of IsChecked raises CheckChanged. The button's text shows
// the state ("[x] " or "[ ] ") before Text, so a text-mode host can show and tap it.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : ContentView
    {
        public enum CheckType
        {
            Material,
            Cross
        }

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var checkBox = (CheckBox)bindable;
                    checkBox.UpdateButton();
                    checkBox.CheckChanged?.Invoke(checkBox, EventArgs.Empty);
                });

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), string.Empty,
                propertyChanged: (bindable, oldValue, newValue) => ((CheckBox)bindable).UpdateButton());

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((CheckBox)bindable).button.TextColor = (Color)newValue);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(CheckBox), 14.0,
                propertyChanged: (bindable, oldValue, newValue) => ((CheckBox)bindable).button.FontSize = (double)newValue);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Material);

        private readonly Button button = new Button();

        public CheckBox()
        {
            button.Clicked += (sender, e) =>
            {
                if (IsEnabled)
                {
                    IsChecked = !IsChecked;
                }
            };
            UpdateButton();
            Content = button;
        }

        public event EventHandler CheckChanged;

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        /// <summary>
        /// The colour of the box.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// The mark drawn in a checked box: a tick (Material) or a cross.
        /// </summary>
        public CheckType Type
        {
            get => (CheckType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        private void UpdateButton()
        {
            button.Text = (IsChecked ? "[x] " : "[ ] ") + Text;
        }
    }
}
