    /*
     * A Xamarin.Forms page that sends a login "magic link" for a school ID and email address. When
     * the page appears, it checks the app's minimum version and sends an outdated install to the
     * store. The continue handler validates both inputs and resolves a base URL for the school. It
     * then posts the inputs as JSON and reports the outcome in localized alerts. A shared loader
     * overlay is shown during each network step and hidden on every path.
     */
    using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using StudentApp.CustomControls;
using StudentApp.SupportingFiles;
using Serilog;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using StudentApp.Interfaces;
using Xamarin.Forms.Xaml;
using StudentApp.Models;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Helpers;
using Newtonsoft.Json;

namespace StudentApp.Views.Account
{
	public partial class MagicLinkLogin : ContentPage
	{
		/// <summary>
		/// The constructor hides the navigation bar and sets an empty back-button title for pages
		/// pushed from here.
		/// </summary>
		public MagicLinkLogin(bool isSwitchAccounts = false)
		{
	   
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			NavigationPage.SetBackButtonTitle(this, "");
			titleLabel.FontAttributes = FontAttributes.Bold;

		}
		protected override async void OnAppearing()
		{	
			base.OnAppearing();
			try
			{
				DependencyService.Get<ILoaderInterface>().Show("");
				// A false result means the installed version is below the minimum, so the user
				// gets a message, the store page opens, and the method returns early.
				if (!(await Global.CheckStudentAppMinimumVersion()))
				{
					DependencyService.Get<ILoaderInterface>().Hide();
					var forceUpdateMessage = LocalizationResourceManager.Current["Common_ForceUpdateMessage"];
					var com_ok = LocalizationResourceManager.Current["Common_OK"];
					await App.Current.MainPage.DisplayAlert("", forceUpdateMessage, com_ok);

					await CrossLatestVersion.Current.OpenAppInStore();
					return;
				}
			}
			catch (Exception ex)
			{
				// A failed version check is only logged, and the page stays usable.
				Log.Logger.Error(ex, "AddAccountPage - CheckParentAppMinimumVersion failed!");
			}
			finally
			{
			   // The finally block also runs after the early return, so the loader is hidden
			   // however the check ends.
			   DependencyService.Get<ILoaderInterface>().Hide();
			}


		}


		private async void Button_Clicked(object sender, EventArgs e)
		{
		  await Navigation.PopAsync();
		}
		private async void BtnContinue_Clicked(object sender, EventArgs e)
		{

		  var schoolID =   SchoolIDEntry.Text;
		  var email = EMailEntry.Text;
		  var alertMessage = string.Empty;


		  // Only the first failing rule produces a message: blank school ID, then any whitespace
		  // inside it, then blank email; for example "AB 12" fails the second rule.
		  if(string.IsNullOrEmpty(schoolID) || string.IsNullOrWhiteSpace(schoolID))
		  {
			alertMessage = LocalizationResourceManager.Current["Common_EnterSchoolID"];
		  }
		  else if (schoolID.Any(char.IsWhiteSpace))
			{
				alertMessage = LocalizationResourceManager.Current["Common_EnterValueWithoutSpace"];
			}
		  else if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email))
		  {
			alertMessage = LocalizationResourceManager.Current["ChangeEmailPageViewModel_EnterEmail"];
		  }

		  // alertMessage is still the empty string only when all three checks passed.
		  if (alertMessage != "")
		  {
		   var   ok = LocalizationResourceManager.Current["Common_OK"];
			await App.Current.MainPage.DisplayAlert("",alertMessage , ok);
			return;
		  }
		  string alertNoAccountTitle = LocalizationResourceManager.Current["MagicLinkLogin_NoAccountFound"];

		   try
		   {
			DependencyService.Get<ILoaderInterface>().Show("");

			// The base URL depends on the school ID, so the ID is validated before this lookup.
			string baseUrl = await Constants.GetBaseUrl(schoolID);
			var url = baseUrl + Constants.MagicLink_Get;

			// The request body is serialized as a JSON object with the keys schoolid and email.
			var values = new Dictionary<string, string>();
			values["schoolid"] = schoolID;
			values["email"] = email;

			var client = new HttpClient(new HttpClientHandler());

			client.DefaultRequestHeaders.Add("ProxyType", "mcas");
			client.DefaultRequestHeaders.Add("SchoolID", schoolID);
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			var content = new StringContent(JsonConvert.SerializeObject(values));
			content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

			var response = await client.PostAsync(url,
			content);
			// The loader is hidden as soon as the response arrives, before any alert is shown.
			DependencyService.Get<ILoaderInterface>().Hide();


			if (response.IsSuccessStatusCode)
			{
				var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				// Only the exact body text "true" counts as sent; any other text, such as "false",
				// shows the no-account alert instead.
				if (responseContent == "true" )
				{
					var alert = LocalizationResourceManager.Current["MagicLinkLogin_MagicLinkSent"];
					var ok = LocalizationResourceManager.Current["Common_OK"];
					await App.Current.MainPage.DisplayAlert("", alert, ok);
					await Navigation.PopAsync();
				}else
				{
					
					var ok = LocalizationResourceManager.Current["Common_OK"];
					await App.Current.MainPage.DisplayAlert("", alertNoAccountTitle, ok);
				}
			}
			else
			{
				var okKey = LocalizationResourceManager.Current["Common_OK"];
				await App.Current.MainPage.DisplayAlert("", alertNoAccountTitle, okKey);
			}


		   }
		  catch (Exception)
		   {
			var alert = LocalizationResourceManager.Current["Common_Error"];

			var okKey = LocalizationResourceManager.Current["Common_OK"];

			await App.Current.MainPage.DisplayAlert(alert, alertNoAccountTitle  , okKey);
			DependencyService.Get<ILoaderInterface>().Hide();

		   }
		   DependencyService.Get<ILoaderInterface>().Hide();

		}

	}
}
