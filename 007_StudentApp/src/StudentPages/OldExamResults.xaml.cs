/*
 * Builds a page that shows one student's results for the exam in App.ResultExamId, fetched twice
 * through OldExamResultsController.GetAll. The first fetch (mode 0) yields one ExamResultDto per
 * course, and each becomes a title label plus a bar chart added to StackLayoutChart. The second
 * fetch (mode 1) yields answered questions, which are expanded into a row for every question from
 * 1 to App.ExamCount and bound to examReplySheetListView. The activity indicator is hidden when
 * either fetch returns null or when the list is bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microcharts;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using StudentApp.RestController;
using SkiaSharp;


namespace StudentApp.StudentPages;

public partial class OldExamResults : ContentPage
{
	/// <summary>
	/// Applies the page colours and hides the navigation bar, then starts loading;
	/// getOldExamResults runs only until its first await here, so the constructor returns before
	/// any data arrives.
	/// </summary>
	public OldExamResults()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);

		BackgroundColor = App.BackgroundColor;
		Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
		Shell.SetForegroundColor(this, App.ShellTitleColor);
		Shell.SetTitleColor(this, App.ShellTitleColor);
		getOldExamResults();
	}
	/// <summary>
	/// Each response body is JSON whose value is itself a JSON string, so it is decoded twice:
	/// first to a string, then to the list type. For example, "\"[{...}]\"" becomes "[{...}]" and
	/// then a list.
	/// </summary>
	public async void getOldExamResults()
	{
		OldExamResultsController rest = new OldExamResultsController();
		string jsonsearial = await rest.GetAll(Convert.ToInt64(App.StudentId), App.ResultExamId, 0);
		if (jsonsearial == null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; return; }
		string jsonDeserialized = JsonConvert.DeserializeObject<string>(jsonsearial);
		if (jsonDeserialized == null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; return; }

		List<ExamResultDto> result = JsonConvert.DeserializeObject<List<ExamResultDto>>(jsonDeserialized);
		// Each course gets six bars, all drawn on one 0–100 axis because MaxValue is fixed at 100.
		foreach (var resultCourse in result)
		{
			Label lblMsg = new Label
			{
				Text = "نمودار" + "  " + resultCourse.ResultCourseName,
				HorizontalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = 18
			};
			StackLayoutChart.Children.Add(lblMsg);
			List<ChartEntry> entries = new List<ChartEntry>();

			var rand = new System.Random();
			var rand1 = new System.Random();
			var rand2 = new System.Random();

			Microcharts.Maui.ChartView ChartView = new Microcharts.Maui.ChartView()
				{
					HeightRequest = 300,
					IsVisible=true	
				};
			StackLayoutChart.Children.Add(ChartView);

				// Each channel comes from Next(255), so it is 0–254, and FromArgb with three
				// arguments gives an opaque colour. For example, R=10, G=200, B=3 gives "0AC803",
				// which SKColor.Parse reads as that RGB colour.
				System.Drawing.Color randomClr = System.Drawing.Color.FromArgb(rand.Next(255), rand1.Next(255), rand2.Next(255));
				string clrResult = randomClr.R.ToString("X2") + randomClr.G.ToString("X2") + randomClr.B.ToString("X2");
				entries.Add(new ChartEntry(Convert.ToSingle(resultCourse.FinalPercent))
				{
					Color = SKColor.Parse(clrResult),
					Label = "Grade",
					ValueLabel = resultCourse.FinalPercent.ToString("0.00")
				});



				randomClr = System.Drawing.Color.FromArgb(rand.Next(255), rand1.Next(255), rand2.Next(255));
				clrResult = randomClr.R.ToString("X2") + randomClr.G.ToString("X2") + randomClr.B.ToString("X2");
				entries.Add(new ChartEntry(Convert.ToSingle(resultCourse.FinalRawPercentNegative))
				{
					Color = SKColor.Parse(clrResult),
					Label = "Grade -",
					ValueLabel = resultCourse.FinalRawPercentNegative.ToString("0.00"),
				});

				randomClr = System.Drawing.Color.FromArgb(rand.Next(255), rand1.Next(255), rand2.Next(255));
				clrResult = randomClr.R.ToString("X2") + randomClr.G.ToString("X2") + randomClr.B.ToString("X2");
				entries.Add(new ChartEntry(Convert.ToSingle(resultCourse.percentTrue))
				{
					Color = SKColor.Parse(clrResult),
					Label = "True",
					ValueLabel = resultCourse.ResultTrue.ToString() + " = " + resultCourse.percentTrue.ToString("0.00") + "%",
				});

				randomClr = System.Drawing.Color.FromArgb(rand.Next(255), rand1.Next(255), rand2.Next(255));
				clrResult = randomClr.R.ToString("X2") + randomClr.G.ToString("X2") + randomClr.B.ToString("X2");
				entries.Add(new ChartEntry(Convert.ToSingle(resultCourse.PercentFalse))
				{
					Color = SKColor.Parse(clrResult),
					Label = "False",
					ValueLabel = resultCourse.ResultFalse.ToString()+ " = "+ resultCourse.PercentFalse.ToString("0.00") + "%",
				});

				randomClr = System.Drawing.Color.FromArgb(rand.Next(255), rand1.Next(255), rand2.Next(255));
				clrResult = randomClr.R.ToString("X2") + randomClr.G.ToString("X2") + randomClr.B.ToString("X2");
				entries.Add(new ChartEntry(Convert.ToSingle(resultCourse.PercentNull))
				{
					Color = SKColor.Parse(clrResult),
					Label = "Null",
					ValueLabel = resultCourse.ResultNull.ToString() + " = " + resultCourse.PercentNull.ToString("0.00") + "%",
				});

				randomClr = System.Drawing.Color.FromArgb(rand.Next(255), rand1.Next(255), rand2.Next(255));
				clrResult = randomClr.R.ToString("X2") + randomClr.G.ToString("X2") + randomClr.B.ToString("X2");
				entries.Add(new ChartEntry(Convert.ToSingle(resultCourse.ExamScore))
				{
					Color = SKColor.Parse(clrResult),
					Label = "Rank",
					ValueLabel = resultCourse.ExamScore.ToString(),
				});

				ChartView.Chart = new BarChart()
				{
					Entries = entries,
					MaxValue=100	,			
					LabelTextSize=36,
					ValueLabelTextSize=36,
					SerieLabelTextSize=36,
					LabelColor = SKColor.Parse("#000000"),
					Typeface = SKTypeface.FromFamilyName("OpenSansRegular")
				};
		}

		// Mode 1 of the same call returns the answer sheet rows rather than the course summaries.
		jsonsearial = await rest.GetAll(Convert.ToInt64(App.StudentId), App.ResultExamId, 1);
		if (jsonsearial == null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; return; }
		jsonDeserialized = JsonConvert.DeserializeObject<string>(jsonsearial);
		if (jsonDeserialized == null) { activityIndicator.IsRunning = false; activityIndicator.IsVisible = false; return; }

		List<ExamReplySheet> examReplySheet = JsonConvert.DeserializeObject<List<ExamReplySheet>>(jsonDeserialized);

		List<ExamReplySheet> items = new List<ExamReplySheet>();

		// Produces exactly App.ExamCount rows. A question with no reply becomes a row holding only
		// QuestionNo, so all of its booleans stay false. If the same question appears twice,
		// FirstOrDefault uses the first entry.
		for (int i = 1; i <= App.ExamCount; i++)
		{
			ExamReplySheet reply = examReplySheet.FirstOrDefault(n => n.QuestionNo == i);
			if (reply == null) { items.Add(new ExamReplySheet() { QuestionNo = i }); continue; }
			// Converts the answer number into one radio flag; for example, StudentAnswerKey 2 with
			// ExamKey 2 sets Radio2 and Correct. An answer of 0 sets no radio and, unless ExamKey
			// is also 0, sets NotCorrect. StudentAnswerKey itself is not copied and stays 0 in the
			// new row.
			items.Add(new ExamReplySheet()
			{
				QuestionNo = i,
				ExamKey = reply.ExamKey,
				Radio1 = reply.StudentAnswerKey == 1,
				Radio2 = reply.StudentAnswerKey == 2,
				Radio3 = reply.StudentAnswerKey == 3,
				Radio4 = reply.StudentAnswerKey == 4,
				Correct = reply.StudentAnswerKey == reply.ExamKey,
				NotCorrect = reply.StudentAnswerKey != reply.ExamKey
			});
		}
		examReplySheetListView.ItemsSource = items.ToList<ExamReplySheet>();
		if (items != null)
		{
			activityIndicator.IsRunning = false; activityIndicator.IsVisible = false;
		}
	}

	/// <summary>
	/// Course summary row from mode 0; each decimal value feeds one bar and its label.
	/// </summary>
	public class ExamResultDto
	{
		public string RowNumber { get; set; }
		public string ResultCourseName { get; set; }
		public decimal FinalPercent { get; set; }
		public decimal FinalRawPercentNegative { get; set; }
		public decimal ResultTrue { get; set; }
		public decimal percentTrue { get; set; }
		public decimal ResultFalse { get; set; }
		public decimal PercentFalse { get; set; }
		public decimal ResultNull { get; set; }
		public decimal PercentNull { get; set; }
		public decimal ExamScore { get; set; }
	}

	/// <summary>
	/// Serves both as the mode 1 payload shape and as the list row; Radio1–Radio4, Correct and
	/// NotCorrect are computed on the client and are not read from the payload.
	/// </summary>
	public class ExamReplySheet
	{
		public int QuestionNo { get; set; }
		public int StudentAnswerKey { get; set; }
		public int ExamKey { get; set; }
		public bool Radio1 { get; set; }
		public bool Radio2 { get; set; }
		public bool Radio3 { get; set; }
		public bool Radio4 { get; set; }
		public bool Correct { get; set; }
		public bool NotCorrect { get; set; }
	}
}
