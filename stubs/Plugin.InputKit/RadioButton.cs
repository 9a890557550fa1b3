// Stand-in for Plugin.InputKit's RadioButton (the package is not served here): a tap on its button
// checks it and raises Clicked; a RadioButtonGroupView around it then unchecks the others. The
// button's text shows the state ("(x) " or "( ) ") before Text, so a text-mode host can show and
// tap it.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButton : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).UpdateButton());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), string.Empty,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).UpdateButton());

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).button.TextColor = (Color)newValue);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton), 14.0,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).button.FontSize = (double)newValue);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(RadioButton), Color.Default);

        private readonly Button button = new Button();

        public RadioButton()
        {
            button.Clicked += (sender, e) =>
            {
                if (IsEnabled)
                {
                    IsChecked = true;
                    Clicked?.Invoke(this, EventArgs.Empty);
                }
            };
            UpdateButton();
            Content = button;
        }

        public event EventHandler Clicked;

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
        /// The colour of the circle.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        private void UpdateButton()
        {
            button.Text = (IsChecked ? "(x) " : "( ) ") + Text;
        }
    }
}
