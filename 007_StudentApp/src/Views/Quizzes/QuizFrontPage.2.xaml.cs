/*
 * Handles taps on a quiz front page. Selecting a resource or link asks the bound
 * QuizFrontViewModel whether the content is available. If its notice was already accepted, the
 * content opens at once. Otherwise the item is held in JointRegion and NoticeRegion is shown; on
 * iOS, browser-type items open externally instead. The two selection handlers share JointRegion,
 * so at most one pending item is tracked across both lists. The button handlers record an
 * analytics event where needed and pass the work to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using StudentApp.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.ViewModels.Quizzes;
using Plugin.Connectivity;
using StudentApp.Models;
using StudentApp.LocalDBManager;
using StudentApp.Utils;
using Xamarin.Essentials;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizFrontPage : ContentPage
    {
        public QuizFrontPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing SelectedItem at the end of this handler raises ItemSelected again with a null
        /// item. The null check below ends that second call.
        /// </summary>
        async void ResourceListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var viewModels = (QuizFrontViewModel)BindingContext;
            var item = (pe_Core.Models.Quizzes.QuizResourceModel)e.SelectedItem;

            if (item == null) return;

            // When the view model reports the content unavailable, the handler returns early and
            // the row stays selected.
            if (!await viewModels.CheckIfContentIsAvailable(item))
                return;

            // With the notice already accepted, the object from DownloadFile opens the content
            // directly and NoticeRegion is never shown.
            if (viewModels.IsNoticeAccepted(item))
            {
                var questionRegion = viewModels.DownloadFile(item);
                await questionRegion.SelectRespectiveContent();
            }

            else
            {
                // On iOS, items whose Extension contains the browser marker open their Url in the
                // system launcher and skip the notice. Any other platform or extension goes
                // through the connectivity check.
                if (Device.RuntimePlatform == Device.iOS && item.Extension.Contains(AllowedFileExtension.BROWSER))
                {
                    string url = item.Url;
                    await Launcher.OpenAsync(new Uri(url));
                }
                else
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var questionRegion = viewModels.DownloadFile(item);

                        // JointRegion holds the one item waiting on the notice. Selecting a
                        // different item deletes the previous item's File, if any, before
                        // replacing it. Reselecting the same item keeps the existing region and
                        // discards the new one.
                        if (JointRegion is null)
                            JointRegion = questionRegion;

                        else if (JointRegion.Item != item)
                        {
                            JointRegion.File?.Delete();
                            JointRegion = questionRegion;
                        }

                        NoticeRegion.ToggleVisibility(true);
                    }
                    else
                    {
                        // Picks a localisation key for the offline alert. For example, a video
                        // item on Android gives "Error_YoutubeLink_Android", and any non-video
                        // item gives "Error_General".
                        var message = item.Extension.Contains(AllowedFileExtension.VIDEO)
                            ? Device.RuntimePlatform == Device.iOS ? "Error_YoutubeLink_iOS" : "Error_YoutubeLink_Android"
                            : "Error_General";
                        await DependencyService.Get<IMessage>().LongAlert(LocalisationResourceManager.Current[message]);
                    }
                }
            }

            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Same flow as ResourceListView_ItemSelected, applied to link models. It shares the same
        /// JointRegion, so a pending resource and a pending link replace each other.
        /// </summary>
        async void LinksListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var viewModels = (QuizFrontViewModel)BindingContext;
            var item = (pe_Core.Models.Quizzes.QuizResourceLinkModel)e.SelectedItem;

            if (item == null) return;

            if (!await viewModels.CheckIfContentIsAvailable(item))
                return;

            if (viewModels.IsNoticeAccepted(item))
            {
                var questionRegion = viewModels.DownloadFile(item);
                await questionRegion.SelectRespectiveContent();
            }

            else
            {
                if (Device.RuntimePlatform == Device.iOS && item.Extension.Contains(AllowedFileExtension.BROWSER))
                {
                    string url = item.Url;
                    await Launcher.OpenAsync(new Uri(url));
                }
                else
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var linkRegion = viewModels.DownloadFile(item);

                        if (JointRegion is null)
                            JointRegion = linkRegion;

                        else if (JointRegion.Item != item)
                        {
                            JointRegion.File?.Delete();
                            JointRegion = linkRegion;
                        }

                        NoticeRegion.ToggleVisibility(true);
                    }
                    else
                    {
                        var message = item.Extension.Contains(AllowedFileExtension.VIDEO)
                            ? Device.RuntimePlatform == Device.iOS ? "Error_YoutubeLink_iOS" : "Error_YoutubeLink_Android"
                            : "Error_General";
                        await DependencyService.Get<IMessage>().LongAlert(LocalisationResourceManager.Current[message]);
                    }
                }
            }

            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// The sender is cast with "as", so a non-Button sender still triggers the exit, just
        /// without disabling anything.
        /// </summary>
        async void Button_Back(object sender, EventArgs e)
        {
            var opts = sender as Button;
            if(opts != null)
            {
                // The button stays disabled until ExitToViewQuestion finishes, so repeated taps
                // cannot start overlapping exits.
                opts.IsEnabled = false;
            }

            await((QuizFrontViewModel)BindingContext).ExitToViewQuestion();

            if (opts != null)
            {
                opts.IsEnabled = true;
            }
        }

        /// <summary>
        /// Logs a "Retake Quiz" event tagged with the quiz name before the view model starts the
        /// quiz.
        /// </summary>
        async void Start_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Retake Quiz", new Dictionary<string, string>() { { "QuizName", ((QuizFrontViewModel)BindingContext).QuizModel.QuizName } });
            await((QuizFrontViewModel)BindingContext).StartQuiz();
        }

        /// <summary>
        /// Logs a "Preview Quiz" event tagged with the quiz name, then hands off to PreviewQuiz.
        /// </summary>
        async void Preview_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Preview Quiz", new Dictionary<string, string>() { { "QuizName", ((QuizFrontViewModel)BindingContext).QuizModel.QuizName } });
            await((QuizFrontViewModel)BindingContext).PreviewQuiz();
        }
    }
}
