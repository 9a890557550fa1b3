// Stand-in for Plugin.InputKit's RadioButtonGroupView (the package is not served here): a
// StackLayout of RadioButtons in which checking one by a tap unchecks the others.
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButtonGroupView : StackLayout
    {
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is RadioButton radioButton)
            {
                radioButton.Clicked += OnRadioButtonClicked;
            }
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            if (child is RadioButton radioButton)
            {
                radioButton.Clicked -= OnRadioButtonClicked;
            }
        }

        private void OnRadioButtonClicked(object sender, System.EventArgs e)
        {
            foreach (var other in Children.OfType<RadioButton>().Where(r => r != sender))
            {
                other.IsChecked = false;
            }
        }
    }
}
