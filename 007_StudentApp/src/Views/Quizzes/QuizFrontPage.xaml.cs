/*
 * Shows the front page of one quiz: a view model built from the given quiz list entry is bound to
 * the page, and each time the page appears it reloads details and checks storage permission.
 * Tapping a resource downloads its file and passes it to the platform report viewer, and tapping a
 * link opens its URL. Start and Preview both reset the shared answer list and push the question
 * page modally at the first question. A busy flag guards both against double taps.
 */
using System;
using System.Collections.Generic;
using StudentApp.DataAccess;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels.QuizzesViewModel;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizFrontPage : ContentPage
    {
        public QuizFrontViewModel ViewModel;
        /// <summary>
        /// Set before the question page is pushed and cleared once the push finishes or throws, so
        /// a tap made during navigation is ignored.
        /// </summary>
        bool _isBusy = false;

        public QuizFrontPage(QuizList quizList)
        {
            InitializeComponent();
            ViewModel = new QuizFrontViewModel(quizList);
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.LoadDetails();
            Permission();
        }

        protected override bool OnBackButtonPressed()
        {
            Button_Back(null, null);
            // Returning true stops the default back handling, because the modal pop in Button_Back
            // closes the page instead.
            return true;
        }

        void Button_Back(object sender, EventArgs e)
        {
            Navigation.PopModalAsync(false);
        }

        async void ResourceListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                {
                    return;
                }
                var item = e.SelectedItem as QuizResource;
                (sender as ListView).SelectedItem = null;
                DependencyService.Get<ILoaderInterface>().Show("");
                string filename = await QuizDataAccess.DownloadQuizResource(ViewModel.QuizModel.QuizID.ToString(), item.ResourceID, "0");
                // The loader is hidden here on success and in the catch block if the download
                // throws.
                DependencyService.Get<ILoaderInterface>().Hide();
                if (!string.IsNullOrEmpty(filename))
                {
                    Permission();
                    // Strips any leading or trailing double quotes, so a result of "\"a.pdf\""
                    // becomes a.pdf.
                    filename = filename.Trim('"');

                    DependencyService.Get<IReportInterface>().ReportLoad(filename, item.ResourceFileName);
                }
            }
            catch (Exception)
            {
                DependencyService.Get<ILoaderInterface>().Hide();
            }
        }

        /// <summary>
        /// Callers do not await this method, so a permission request may still be pending when
        /// ReportLoad runs. Any failure is swallowed.
        /// </summary>
        async void Permission()
        {
            try
            {
                var writePermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                if (writePermission != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                }
            }
            catch (Exception)
            {
            }
        }

        void LinksListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null)
                {
                    return;
                }
                var item = e.SelectedItem as QuizResourceLink;
                (sender as ListView).SelectedItem = null;
                // A malformed or null URL throws here and is silently ignored.
                Device.OpenUri(new Uri(item.ResourceURL));
            }
            catch (Exception)
            {
            }
        }

        async void Start_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_isBusy)
                {
                    return;
                }
                _isBusy = true;
                // A fresh list keeps answers from an earlier attempt from carrying over.
                Global.CurrentQuizAnswers = new List<QuizQuestionAnswerUpdated>();
                // The start time is stamped only for a real attempt; Preview does not set it.
                ViewModel.QuizDetail.QuizStartTime = System.DateTime.Now;
                // If the quiz has no questions, Questions[0] throws, the busy flag is reset, and
                // no page opens.
                await Navigation.PushModalAsync((new QuizQuestionPage(ViewModel.QuizModel, ViewModel.QuizDetail, ViewModel.QuizDetail.Questions[0], false)), false);
                _isBusy = false;
            }
            catch (Exception)
            {
                _isBusy = false;
            }
        }

        async void Preview_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_isBusy)
                {
                    return;
                }
                _isBusy = true;
                Global.CurrentQuizAnswers = new List<QuizQuestionAnswerUpdated>();
                // Uses the preview detail and passes true, marking the question page as a preview.
                await Navigation.PushModalAsync((new QuizQuestionPage(ViewModel.QuizModel, ViewModel.QuizDetailPreview, ViewModel.QuizDetailPreview.Questions[0], true)), false);
                _isBusy = false;
            }
            catch (Exception)
            {
                _isBusy = false;
            }
        }
    }
}
