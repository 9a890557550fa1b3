/*
 * Shows one bookmarked web page: when it appears, it fills the title and address labels from
 * bookmarkTitle and bookmarkDetailsURL, so these must be set before the page appears, and then
 * probes the address with an HTTP GET. Only a 200 reply loads the address into the web view; any
 * other status or any exception shows the message panel instead. Later web navigations overwrite
 * the address label, and sharing uses that label's text.
 */
using StudentApp.CustomControls;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Bookmark
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BoomarkDetailPage : ContentPage
	{
		public string bookmarkTitle;

		public string bookmarkDetailsURL;

		public HttpClient client = new HttpClient();

		public BoomarkDetailPage()
		{
			InitializeComponent();
			// Every completed navigation, including links followed inside the page, rewrites the
			// address label that ShareURL later sends.
			Webview.Navigated += OnNavigatedHandler;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			titleLabel.FontAttributes = FontAttributes.Bold;
			try
			{
				titleLabel.Text = bookmarkTitle;
				URLLabel.Text = bookmarkDetailsURL;
				CheckUrlResponse();
			}
			catch (Exception exception)
			{
				LoggerHelper.LogException(exception);
			}
		}

		public void OnNavigatedHandler(object sender, WebNavigatedEventArgs args)
		{
			URLLabel.Text = args.Url;
		}

		public async Task CheckUrlResponse()
		{
			try
			{
				DependencyService.Get<ILoaderInterface>().Show("");
				string urlString = "";
				if (bookmarkDetailsURL.ToLower().Contains("https://") || bookmarkDetailsURL.ToLower().Contains("http://"))
				{
					urlString = bookmarkDetailsURL;
				}
				else
				{
					urlString = "https://" + bookmarkDetailsURL;
				}
				// Only the status code matters here. Errors thrown by GetAsync go to the catch
				// block, which shows the message panel.
				HttpStatusCode code = (await client.GetAsync(urlString)).StatusCode;
				if (code == HttpStatusCode.Forbidden)
				{
					MessageStackLayout.IsVisible = true;
					WebViewStackLayout.IsVisible = false;
				}
				else if (code == HttpStatusCode.NotFound)
				{
					MessageStackLayout.IsVisible = true;
					WebViewStackLayout.IsVisible = false;
				}
				else if (code == HttpStatusCode.OK)
				{
					MessageStackLayout.IsVisible = false;
					WebViewStackLayout.IsVisible = true;
					Webview.Source = urlString;
				}
				else
				{
					MessageStackLayout.IsVisible = true;
					WebViewStackLayout.IsVisible = false;
				}
				DependencyService.Get<ILoaderInterface>().Hide();
			}
			catch (Exception)
			{
				MessageStackLayout.IsVisible = true;
				WebViewStackLayout.IsVisible = false;
				// The loader is hidden on this path too, so it does not stay on screen after a
				// failed request.
				DependencyService.Get<ILoaderInterface>().Hide();
			}
		}

		private void Button_Clicked(object sender, EventArgs e)
		{
			base.Navigation.PopModalAsync();
		}

		protected void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
		}

		protected void OnNavigated(object sender, WebNavigatedEventArgs e)
		{
		}

		private void ForwordButton(object sender, EventArgs e)
		{
			if (Webview.CanGoForward)
			{
				Webview.GoForward();
			}
		}

		/// <summary>
		/// Back steps through the web history first and closes the modal page only when there is no
		/// history left.
		/// </summary>
		private async void BackwordButton(object sender, EventArgs e)
		{
			if (Webview.CanGoBack)
			{
				Webview.GoBack();
			}
			else
			{
				await base.Navigation.PopModalAsync();
			}
		}

		private async void ShareButton(object sender, EventArgs e)
		{
			await ShareURL();
		}

		public async Task ShareURL()
		{
			// This shares the address currently shown, which may differ from bookmarkDetailsURL
			// after navigating inside the page.
			ShareTextRequest shareTextRequest = new ShareTextRequest
			{
				Uri = URLLabel.Text,
				Title = bookmarkTitle
			};
			await Share.RequestAsync(shareTextRequest);
		}
	}
}
