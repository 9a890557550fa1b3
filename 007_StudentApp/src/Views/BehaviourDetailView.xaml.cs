/*
 * Shows one behaviour event in a popup, binding a view model built from the event and the display
 * headers in the global student configuration. The background tap, the tap gesture and the button
 * all call one helper that pops every open popup. On disappearing, the frame height animates down
 * to 170 before the override finishes awaiting.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using StudentApp.Models;
using StudentApp.SupportingFiles;

namespace StudentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BehaviourDetailView : Rg.Plugins.Popup.Pages.PopupPage
    {
        private BehaviourDetailViewModel behaviourDetailViewModel { get; set; }

        public BehaviourDetailView(EventDetail eventDetail)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");
            List<BehaviourEventHeaders> behaviourHeaders = Global.studentConfigurationDataModel.VLEBehaviourEventDisplayInformation;
            this.BindingContext = behaviourDetailViewModel = new BehaviourDetailViewModel(eventDetail, behaviourHeaders);
        }

        protected override bool OnBackgroundClicked()
        {
            this.CloseAllPopup();

            // Returning false keeps the base class from closing the page itself, since
            // CloseAllPopup already pops it.
            return false;
        }

        protected async override void OnDisappearingAnimationBegin()
        {
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            double height = this.FrameContainer.Height;
            // Runs from the current height to 170 over 250 ms in 16 ms steps, so a 400-high frame
            // shrinks in about 16 frames.
            this.FrameContainer.Animate("HideAnimation",
            d => { this.FrameContainer.HeightRequest = d; }, height, 170, 16, 250, null, async (d, b) =>
            {
                await System.Threading.Tasks.Task.Delay(300);
                // The completion callback sets the result only after a further 300 ms pause.
                taskSource.TrySetResult(true);
            });


            await taskSource.Task;
        }

        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync(true);
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            CloseAllPopup();
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            CloseAllPopup();
        }
    }
}
