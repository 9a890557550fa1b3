// Stand-in base for Plugin.InputKit's CheckBox and RadioButton (the package is not served here):
// one button whose text shows the state mark before Text, so a text-mode host can show and tap it.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public abstract class StateButtonView : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(StateButtonView), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var view = (StateButtonView)bindable;
                    view.UpdateButton();
                    view.OnCheckedChanged();
                });

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(StateButtonView), string.Empty,
                propertyChanged: (bindable, oldValue, newValue) => ((StateButtonView)bindable).UpdateButton());

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(StateButtonView), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((StateButtonView)bindable).button.TextColor = (Color)newValue);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(StateButtonView), 14.0,
                propertyChanged: (bindable, oldValue, newValue) => ((StateButtonView)bindable).button.FontSize = (double)newValue);

        /// <summary>
        /// This stub stores Color but never reads it, since the button shows the mark as text; in
        /// InputKit the box or circle is painted in this colour.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(StateButtonView), Color.Default);

        private readonly Button button = new Button();

        protected StateButtonView()
        {
            button.Clicked += (sender, e) =>
            {
                if (IsEnabled)
                {
                    OnTapped();
                }
            };
            UpdateButton();
            Content = button;
        }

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
        /// The colour of the box or circle.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// The state mark written before Text, e.g. "[x] ".
        /// </summary>
        protected abstract string Mark(bool isChecked);

        protected abstract void OnTapped();

        protected virtual void OnCheckedChanged()
        {
        }

        private void UpdateButton()
        {
            button.Text = Mark(IsChecked) + Text;
        }
    }
}
