/*
 * Modal page that shows a lesson's title and turns a loading indicator on and off as web
 * navigation starts and finishes; the caller fills lessonUrl and lessonTitle before the page
 * appears.
 */
using System;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.LessonPlans
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LessonUrlPage : ContentPage
	{
		/// <summary>
		/// The caller sets both fields before showing the page, because OnAppearing reads them.
		/// </summary>
		public string lessonUrl, lessonTitle;

		public LessonUrlPage()
		{
			InitializeComponent();
            titleLabel.FontAttributes = FontAttributes.Bold;
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

			try
			{
				titleLabel.Text = lessonTitle;
				// If lessonUrl is null, Contains throws and the catch below logs the error.
				if (lessonUrl.Contains("https://"))
				{
				}
				else
				{
					if (lessonUrl.Contains("http://"))
					{
					}
				}
			}
			catch (Exception err)
			{
				LoggerHelper.LogException(err);
			}
		}

		void Button_Clicked(System.Object sender, System.EventArgs e)
		{
			// Closes this page, so it must have been opened with PushModalAsync.
			Navigation.PopModalAsync();
		}

		protected void OnNavigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
		{
			// Shows the loader with an empty message; OnNavigated hides it when navigation
			// completes.
			DependencyService.Get<ILoaderInterface>().Show("");
		}
		protected void OnNavigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
		{
			DependencyService.Get<ILoaderInterface>().Hide();
		}
	}
}
