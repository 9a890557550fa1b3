// Stand-in for Rg.Plugins.Popup's PopupPage (the package is not served here): a page shown above
// the current one through PopupNavigation. There is no renderer here, so no animation runs; the
// page still gets the calls its subclasses override when it closes or its background is tapped.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public ScaleAnimation Animation { get; set; }

        /// <summary>
        /// For the host: a tap outside the popup's content. The page closes when
        /// OnBackgroundClicked says so.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            if (OnBackgroundClicked())
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }

        /// <summary>
        /// Returns whether the popup should close itself; by default when
        /// CloseWhenBackgroundIsClicked is set.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        internal void SendDisappearingAnimationBegin()
        {
            OnDisappearingAnimationBegin();
        }
    }
}
