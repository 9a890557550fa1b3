/*
 * Code-behind for a homework details page: it builds a HomeworkDetailsViewModel from the given
 * homework item and dashboard, makes it the binding context, and passes each tap handler on to a
 * matching view model method. The page keeps no state of its own beyond that binding context,
 * which the ViewModel property reads back on each call. Tapping the icon either downloads the
 * brief through the view model or opens the stored file in a FileViewPage.
 */
using Plugin.LatestVersion;
using StudentApp.CustomControls;
using StudentApp.CustomControls.PopUps;
using StudentApp.CustomControls.PopUps.Homework;
using StudentApp.CustomControls.PopUpViews;
using StudentApp.DependencyServices;
using StudentApp.Helpers;
using StudentApp.Helpers.Logging.AnomalyService;
using StudentApp.Models.Authentication;
using StudentApp.Models.Classroom;
using StudentApp.Models.Homework;
using StudentApp.Models.Messaging;
using StudentApp.ViewModels.Core.Homework;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using File = System.IO.File;

namespace StudentApp.Views.Homework
{
    #region Code Behind
    /// <summary>
	/// This contains the code behind for the HomeworkDetailsPage.xaml
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkDetailsPage : ContentPage
    {
        /// <summary>
        /// Casts the current BindingContext on every access, so it yields null if the context is
        /// ever replaced by an object of another type.
        /// </summary>
        HomeworkDetailsViewModel ViewModel => BindingContext as HomeworkDetailsViewModel;
        #region Constructors
        /// <summary>
        /// Constructor of class.
        /// </summary>
        /// <param name="item">Parameter as HomeworkModel.</param>
        public HomeworkDetailsPage(HomeworkModel item, DashboardPage dash)
        {
            // The view model is set before InitializeComponent so that XAML bindings resolve
            // against it as soon as the page's elements are created.
            BindingContext = new HomeworkDetailsViewModel(item, dash);
            InitializeComponent();       
            // txtDescription is only assigned inside InitializeComponent, so this line must stay
            // after it. The student's font size setting overrides whatever size the XAML gave the
            // description.
            txtDescription.FontSize = DependencyAccessor.DependencyService.GetDependency<ISettingsService>().StudentFontSize;
        }

        /// <summary>
        /// Item template for a submitted file: its icon followed by its file name.
        /// </summary>
        private static DataTemplate SubmissionFileTemplate => new DataTemplate(() =>
        {
            // Each read of the property returns a new DataTemplate. Its factory runs once per cell
            // and builds a fresh 20x20 icon, a label and a horizontal row.
            var icon = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // Binding paths refer to properties of the item bound to each cell, so every row shows
            // that item's Icon and SubmissionFileName.
            icon.SetBinding(Image.SourceProperty, "Icon");

            var fileName = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 14,
                TextColor = Color.Blue
            };
            fileName.SetBinding(Label.TextProperty, "SubmissionFileName");

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            layout.Children.Add(icon);
            layout.Children.Add(fileName);

            return new ViewCell
            {
                Height = 40,
                View = layout
            };
        });

        /// <summary>
        /// Every tap handler forwards directly to the view model. The North badge handler calls
        /// TalrerelBadge.
        /// </summary>
        private void North_Badge_Clicked(object sender, TappedEventArgs e)
        {        
            ViewModel.TalrerelBadge();
        }

        private void MFC_Badge_Clicked(object sender, TappedEventArgs e)
        {
            ViewModel.MFCBadge();
        }

        private void FreeStyleSubmission_Tapped(object sender, TappedEventArgs e)
        {
            ViewModel.FreeStyleSubmissionTap();
        }

        private void Foundation_Badge_Clicked(object sender, TappedEventArgs e)
        {
            ViewModel.FoundationBadge();
        }

        private void EnglishAsAdditionalLanguage_Badge_Clicked(object sender, TappedEventArgs e)
        {
            ViewModel.EALBadge();
        }

        private void AddTaskToCalenderTap_Tapped(object sender, EventArgs e)
        {
            ViewModel.AddTaskToCalender();
        }

        private void Grid_SizeChanged(object sender, EventArgs e)
        {
        }

        private void Icon_Tapped(object sender, EventArgs e)
        {
            // The work is queued on the UI thread because it shows an alert or pushes a page. The
            // handler itself returns before this async lambda finishes.
            Device.BeginInvokeOnMainThread(async() => {
                try
                {
                    // When this flag is set, the file is downloaded, and IsDownloaded becomes true
                    // only after the awaited download completes.
                    if (ViewModel.CanRunOnAndroidPermission)
                    {
                        await ViewModel.Download(ViewModel.DownloadFileModel);

                        ViewModel.IsDownloaded = true;

                        await Application.Current.MainPage.DisplayAlert("Success", "Assessment Brief/Instructions sucessfully downloaded at \n\t\t\tDocuments/Talrerel", "OK");
                    }
                    else
                    {
                        string FileName = "";
                        string FilePath = "";

                        FilePath = ViewModel.HomeworkItem.FilePath;
                        FileName = ViewModel.HomeworkItem.Filename;

                        // Joins the folder and file name with a slash. For example, FilePath
                        // "Docs/hw" and Filename "brief.pdf" give "Docs/hw/brief.pdf", while a
                        // trailing slash in FilePath would produce a double slash.
                        string FileDownloadpath = $"{FilePath}/{FileName}";

                        await ViewModel.Navigation.PushAsync(new FileViewPage(FileDownloadpath));
                    }

                }
                catch(Exception ex)
                {

                }
               
            });
        }
        #endregion
    }
    #endregion
}
