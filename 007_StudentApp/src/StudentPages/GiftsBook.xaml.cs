/*
 * Fetches the student's gift list, turns each entry into display labels and binds them to
 * GiftsListView, while a button sends a gift selection back through the same controller call.
 * Responses arrive as a JSON string that itself contains JSON, so they are deserialized twice.
 */
using StudentApp.DTO;
using StudentApp.RestController;
using Newtonsoft.Json;

namespace StudentApp.StudentPages;

public partial class GiftsBook : ContentPage
{
	public GiftsBook()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
		BackgroundColor = App.BackgroundColor;		
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);
		// getPoints is async void and not awaited, so the page appears before the list is filled.
		getPoints();
	}
	public async void getPoints()
	{
		GiftsBookController spc = new GiftsBookController();
		//فعلا صفر ارسال میکنیم
		string str = JsonConvert.DeserializeObject<string>(await spc.GetAll(Convert.ToInt64(App.StudentId), 0, 0));
		// On a null response the spinner is hidden and the list stays empty.
		if (str == null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
			return;
		}
		List<giftBooks> res = JsonConvert.DeserializeObject<List<giftBooks>>(str);
		List<giftBooks> giftBooksData = new List<giftBooks>();
		// Rows are numbered from 1 in response order, as "1.", "2.", and so on.
		int index = 1;
		foreach (var gift in res)
		{
			// SelectBtnText is set only when the stored score covers the gift and StudentId is 0;
			// for example, with MyUseScore 50 and GiftScore "40" the text is set.
			giftBooksData.Add(new giftBooks
			{
				RowNumber = (index++).ToString() + ".",
				GiftId = gift.GiftId,
				Title = gift.Title,
				Description = gift.Description,
				GiftScore = gift.GiftScore != "0" ? ("امتباز لازم: " + gift.GiftScore.ToString()) : null,
				Image = gift.Image,
				ImagePath = gift.ImagePath,
				ScoreMaxCount = "تعداد جایزه: " + gift.ScoreMaxCount.ToString(),
				ScoreUseTime = "انتخاب مجاز: " + gift.ScoreUseTime.ToString() + " بار",
				UseScore = "امتیاز استفاده شده: " + gift.UseScore,
				GiftExists = "جایزه موجود: " + gift.GiftExists.ToString(),
				StudentId = gift.StudentId,
				SelectBtnText = (App.MyUseScore >= Convert.ToInt32(gift.GiftScore) && gift.StudentId == 0) ? ("انتخاب جایزه ، امتیاز من : "+App.MyUseScore.ToString()) : null,
				IsActive = gift.IsActive.ToString().ToLower() == "true" ? "دریافت شد" : "در صف انتظار"
			});
		}
		GiftsListView.ItemsSource = giftBooksData.ToList<giftBooks>();
		if (giftBooksData != null)
		{
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
		}
        
    }
	async void SelectBtn_Clicked(object sender, EventArgs e)
	{
		var giftId = Convert.ToInt32(((Button)sender).CommandParameter.ToString());
		GiftsBookController spc = new GiftsBookController();
        // A nonzero gift id and App.MyScore turn the listing call into a selection, and its text
        // reply is shown in a modal alert.
        string str = JsonConvert.DeserializeObject<string>(await spc.GetAll(Convert.ToInt64(App.StudentId), giftId,App.MyScore));
		await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه انتخاب !", str, "OK", null, null));
    }
}
