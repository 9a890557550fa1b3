/*
 * Shows a news description in a popup whose view model is filled with the text passed to the
 * constructor. When the popup closes, its frame shrinks before the popup is removed. Tapping the
 * background, the tap gesture or the button pops every open popup, not only this one.
 */
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using StudentApp.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace StudentApp.Views
{
    public partial class NewsDetailPage : PopupPage
    {
        NewsDetailPageViewModel viewModel { get; set; }

        public NewsDetailPage(string description)
        {
            InitializeComponent();
            BindingContext = viewModel = new NewsDetailPageViewModel();
            viewModel.Description = description;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override async void OnDisappearingAnimationBegin()
        {
            // The task completes only after the animation's finished callback plus a further 300
            // ms pause, so this method returns about 550 ms after it starts.
            var taskSource = new TaskCompletionSource<bool>();
            double from = FrameContainer.Height;
            // Shrinks the frame height from its current value to 170 over 250 ms, in 16 ms steps.
            FrameContainer.Animate("HideAnimation",
                d => FrameContainer.HeightRequest = d,
                from,
                170,
                16,
                250,
                null,
                async (d, b) =>
                {
                    await Task.Delay(300);
                    taskSource.TrySetResult(true);
                }

                );
            await taskSource.Task;

        }

        protected override bool OnBackgroundClicked()
        {          
            CloseAllPopup();
            // Returning false keeps the library from closing this popup a second time, because
            // CloseAllPopup already removes it.
            return false;
        }

        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }       
    }
}
