// Stand-in for Plugin.InputKit's RadioButton (the package is not served here): a tap on its button
// checks it and raises Clicked; a RadioButtonGroupView around it then unchecks the others. The
// button's text shows the state ("(x) " or "( ) ") before Text, so a text-mode host can show and
// tap it.
using System;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButton : StateButtonView
    {
        public event EventHandler Clicked;

        protected override string Mark(bool isChecked)
        {
            return isChecked ? "(x) " : "( ) ";
        }

        protected override void OnTapped()
        {
            IsChecked = true;
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
