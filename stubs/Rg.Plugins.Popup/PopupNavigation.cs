// Stand-in for Rg.Plugins.Popup's PopupNavigation (the package is not served here): keeps the
// stack of open popups, which the host reads to show them above the current page.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// The open popups, the last one on top.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack => popupStack.AsReadOnly();

        /// <summary>
        /// The popup belongs to the application, so app-wide resources and alerts reach it.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            popupStack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            return popupStack.Count == 0 ? Task.CompletedTask : RemovePageAsync(popupStack.Last(), animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (popupStack.Count > 0)
            {
                await RemovePageAsync(popupStack.Last(), animate);
            }
        }

        internal Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (popupStack.Remove(page))
            {
                page.SendDisappearingAnimationBegin();
                page.SendDisappearing();
                page.Parent = null;
            }
            return Task.CompletedTask;
        }
    }
}
