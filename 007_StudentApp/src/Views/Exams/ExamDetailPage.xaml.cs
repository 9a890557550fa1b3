/*
 * Shows an exam's details as a popup page bound to a view model built from the given exam data.
 * Tapping the background, the arrow or the button closes every open popup. While closing, the page
 * shrinks its frame before it is removed.
 */
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using StudentApp.Models;
using StudentApp.ViewModels.ExamViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Exams
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamDetailPage : PopupPage
    {
        private ExamDetailPageViewModel examDetailPageViewModel { get; set; }
        public ExamDetailPage(ExamDataModel examDataModel)
        {
            InitializeComponent();
            BindingContext = examDetailPageViewModel = new ExamDetailPageViewModel(examDataModel);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override async void OnDisappearingAnimationBegin()
        {
            var taskSource = new TaskCompletionSource<bool>();
            var startingHeight = FrameContainer.Height;

            // Animates HeightRequest from the current height down to 170 over 250 ms in 16 ms
            // steps. The finish callback waits another 300 ms before completing the task.
            FrameContainer.Animate(
                "HideAnimation",
                d => FrameContainer.HeightRequest = d,
                startingHeight,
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

            // Holds the disappearing step until the animation and the extra delay are both done.
            await taskSource.Task;
        }
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false leaves the closing to CloseAllPopup instead of the plugin's own
            // background close.
            return false;
        }
        /// <summary>
        /// The async void call is not awaited by its callers, and it pops every popup on the stack,
        /// not just this one.
        /// </summary>
        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }
        private void Arrow_Tapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
    }

}
