// Stand-in for Plugin.InputKit's CheckBox (the package is not served here): a tap on its button
// toggles IsChecked, and each change of IsChecked raises CheckChanged. The button's text shows
// the state ("[x] " or "[ ] ") before Text, so a text-mode host can show and tap it.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StateButtonView
    {
        public enum CheckType
        {
            Material,
            Cross
        }

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Material);

        public event EventHandler CheckChanged;

        /// <summary>
        /// The mark drawn in a checked box: a tick (Material) or a cross.
        /// </summary>
        public CheckType Type
        {
            get => (CheckType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        protected override string Mark(bool isChecked)
        {
            return isChecked ? "[x] " : "[ ] ";
        }

        protected override void OnTapped()
        {
            IsChecked = !IsChecked;
        }

        protected override void OnCheckedChanged()
        {
            CheckChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
