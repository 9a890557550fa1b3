/*
 * Implements a student's main menu page. The constructor applies theme colours from App's static
 * colour fields and starts getNewAction. getNewAction asks three controllers about App.StudentId:
 * it pushes the two polling pages when they have pending entries, then shows any new messages in a
 * modal alert. Each menu tile handler pushes its page and then flashes its Border for two seconds.
 * The exit tile and HandleModalPopping share MyModalPage to read the confirmation result. The
 * colour handlers use the flag field to choose which App colour the picker changes, and each
 * change or reset writes all three colours as hex text to files in the app data directory.
 */
using Microcharts;
using Newtonsoft.Json;
using StudentApp.DTO;
using StudentApp.RestController;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using Color = Microsoft.Maui.Graphics.Color;

namespace StudentApp.StudentPages;

public partial class StudentMainMenu : ContentPage
{
    /// <summary>
    /// Exit confirmation alert currently shown. It is set just before the push in
    /// MenuImage43_Clicked and cleared in HandleModalPopping once that alert pops, so it is
    /// non-null only while the exit dialog is pending.
    /// </summary>
    NewDisplayAlert MyModalPage;

    /// <summary>
    /// Tells ColorPicker_PickedColorChanged what to recolour. The Clicked handlers set it to 1 for
    /// title and foreground, 2 for shell background, or 3 for page background. Any other value,
    /// including the initial 0, changes no colour, but all three files are still written.
    /// </summary>
    int flag;
    /// <summary>
    /// Starts getNewAction without awaiting it, so the constructor returns at its first await and
    /// the remaining network calls and navigation run afterwards on the UI context.
    /// </summary>
    public StudentMainMenu()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        // Uses the same App colour fields that the colour handlers below update and save, so a new
        // instance of this page picks up the last chosen colours.
        lblTitle.Text = App.StudentName;
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        getNewAction();
    }

    /// <summary>
    /// One row of the new-messages list. getNewAction reads Id, Title, CreatorName and Date from
    /// the server JSON. It then overwrites RowNumber with its own counter, so any RowNumber the
    /// server sent is not used.
    /// </summary>
    public class NewActionDto
    {
        public int Id { get; set; }
        public string RowNumber { get; set; }
        public string Title { get; set; }
        public string CreatorName { get; set; }
        public string Date { get; set; }
    }

    /// <summary>
    /// Runs three checks in a fixed order: school polling, polling, then new messages. Each pending
    /// item is pushed on top of the previous one, so the new-messages modal ends up above both
    /// polling pages. Each response is decoded twice: first as a JSON string, then that string's
    /// content as a JSON list. A JSON null skips the step.
    /// </summary>
    public async void getNewAction()
    {
        SchoolPollingDoController schoolPollingDoController = new SchoolPollingDoController();
        string data = JsonConvert.DeserializeObject<string>(await schoolPollingDoController.GetAll(Convert.ToInt64(App.StudentId)));
        if (data != null)
        {
            var results = JsonConvert.DeserializeObject<List<SchoolPollingMemberDto>>(data);
            if (results.Count != 0)
            {
                // Pushed without animation. The polling page from the next step, if any, is
                // stacked above this one.
                await Navigation.PushAsync(new SchoolPollingDoBook(), false);
            }
        }

        PollingController pollingDoController = new PollingController();
        string data2 = JsonConvert.DeserializeObject<string>(await pollingDoController.GetAll(Convert.ToInt64(App.StudentId)));
        if (data2 != null)
        {
            var results2 = JsonConvert.DeserializeObject<List<PollingMemberDto>>(data2);
            if (results2.Count != 0)
            {
                await Navigation.PushAsync(new PollingDoBook(), false);
            }
        }

        NewActionController newActionController = new NewActionController();
        string dataNewAction = JsonConvert.DeserializeObject<string>(await newActionController.GetAll(Convert.ToInt64(App.StudentId)));
        // A null decoded string is treated as an empty list, so no alert is shown.
        List<NewActionDto> resultsNewAction = dataNewAction == null ? new List<NewActionDto>() : JsonConvert.DeserializeObject<List<NewActionDto>>(dataNewAction);
        if (resultsNewAction.Count > 0)
        {
            List<NewActionDto> myNewActions = new List<NewActionDto>();
            int j = 1;
            string textViewNewAction = null;
            // If any entry's CreatorName contains this fixed phrase and its Date contains
            // App.AppVersionNumber, every entry from that creator is dropped, not just the
            // matching one. Example: entries A (phrase, date with the version), B (phrase, older
            // date) and C (another creator) leave only C.
            if (resultsNewAction.Any(n => n.CreatorName.Contains("طراح سایت و اپلیکیشن") && n.Date.Contains(App.AppVersionNumber)))
            {
                resultsNewAction = resultsNewAction.Where(n => !n.CreatorName.Contains("طراح سایت و اپلیکیشن")).ToList();
            }
            foreach (var item in resultsNewAction)
            {
                // Numbers the surviving entries from 1, giving row prefixes "1. ", "2. " and so on
                // in list order.
                myNewActions.Add(new NewActionDto { RowNumber = j++ + ". ", Id = item.Id, Title = item.Title, CreatorName = item.CreatorName, Date = item.Date });
            }
            foreach (var item in myNewActions)
            {
                // textViewNewAction starts as null, which C# concatenation treats as empty. Each
                // entry adds number and title, a creator line, the date and a blank line.
                textViewNewAction = textViewNewAction + item.RowNumber + item.Title + "\nثبت توسط: " + item.CreatorName + "\n" + item.Date + "\n\n";
            }

            // Checked again because the filter above can remove every entry even when the server
            // returned some.
            if (myNewActions.Count() != 0)
            {
                // The alert title carries the count, e.g. "( 3 )" for three remaining messages.
                await Navigation.PushModalAsync(new NewDisplayAlert("( " + myNewActions.Count().ToString() + " ) پیام جدید دارید !", textViewNewAction, "OK"));
            }
        }
    }

    /// <summary>
    /// Tile handler pattern shared by the MenuImage handlers below: navigation is awaited first,
    /// then the tile's Border is tinted light grey at 0.8 opacity for 2000 ms and restored to white
    /// at full opacity.
    /// </summary>
    private async void MenuImage00_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new GradesBook(), false);
        // Runs the Border changes on the main thread. The awaited Task.Delay yields instead of
        // blocking, so the UI stays responsive during the two-second highlight.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border00.BackgroundColor = Colors.LightGrey;
            Border00.Opacity = 0.8;
            await Task.Delay(2000);
            Border00.BackgroundColor = Colors.White;
            Border00.Opacity = 1;

        });
    }

    /// <summary>
    /// Same push-then-flash pattern as MenuImage00_Clicked, here for Border01.
    /// </summary>
    private async void MenuImage01_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new AbsentsBook(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border01.BackgroundColor = Colors.LightGrey;
            Border01.Opacity = 0.8;
            await Task.Delay(2000);
            Border01.BackgroundColor = Colors.White;
            Border01.Opacity = 1;

        });

    }
    private async void MenuImage02_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new HomeWorksBook(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border02.BackgroundColor = Colors.LightGrey;
            Border02.Opacity = 0.8;
            await Task.Delay(2000);
            Border02.BackgroundColor = Colors.White;
            Border02.Opacity = 1;

        });
    }
    private async void MenuImage03_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PointsBook(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border03.BackgroundColor = Colors.LightGrey;
            Border03.Opacity = 0.8;
            await Task.Delay(2000);
            Border03.BackgroundColor = Colors.White;
            Border03.Opacity = 1;

        });
    }
    private async void MenuImage10_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ActivityBook(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border10.BackgroundColor = Colors.LightGrey;
            Border10.Opacity = 0.8;
            await Task.Delay(2000);
            Border10.BackgroundColor = Colors.White;
            Border10.Opacity = 1;

        });
    }
    private async void MenuImage11_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ExamDateBook(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border11.BackgroundColor = Colors.LightGrey;
            Border11.Opacity = 0.8;
            await Task.Delay(2000);
            Border11.BackgroundColor = Colors.White;
            Border11.Opacity = 1;
        });
    }
    private async void MenuImage12_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new EducationContent(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border12.BackgroundColor = Colors.LightGrey;
            Border12.Opacity = 0.8;
            await Task.Delay(2000);
            Border12.BackgroundColor = Colors.White;
            Border12.Opacity = 1;
        });
    }
    private async void MenuImage13_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new EnterClass(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border13.BackgroundColor = Colors.LightGrey;
            Border13.Opacity = 0.8;
            await Task.Delay(2000);
            Border13.BackgroundColor = Colors.White;
            Border13.Opacity = 1;
        });
    }
    /// <summary>
    /// Same pattern, for Border20; a repeated tap during the two seconds starts another push and
    /// another delay.
    /// </summary>
    private async void MenuImage20_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new TaxiServiceDriverPosition(), false);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border20.BackgroundColor = Colors.LightGrey;
            Border20.Opacity = 0.8;
            await Task.Delay(2000);
            Border20.BackgroundColor = Colors.White;
            Border20.Opacity = 1;
        });
    }
    private async void MenuImage21_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ChatBook(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border21.BackgroundColor = Colors.LightGrey;
            Border21.Opacity = 0.8;
            await Task.Delay(2000);
            Border21.BackgroundColor = Colors.White;
            Border21.Opacity = 1;
        });
    }
    private async void MenuImage22_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Payments(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border22.BackgroundColor = Colors.LightGrey;
            Border22.Opacity = 0.8;
            await Task.Delay(2000);
            Border22.BackgroundColor = Colors.White;
            Border22.Opacity = 1;
        });
    }
    private async void MenuImage23_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ExamSheetBook(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border23.BackgroundColor = Colors.LightGrey;
            Border23.Opacity = 0.8;
            await Task.Delay(2000);
            Border23.BackgroundColor = Colors.White;
            Border23.Opacity = 1;
        });
    }

    /// <summary>
    /// Does not navigate; it only reports whether a school poll exists. It uses the same double
    /// decode as getNewAction. A null string and an empty list both give the "none" message. In
    /// this file the poll page itself is opened only from getNewAction.
    /// </summary>
    private async void MenuImage30_Clicked(object sender, EventArgs e)
    {
        SchoolPollingDoController schoolPollingDoController = new SchoolPollingDoController();
        string data = JsonConvert.DeserializeObject<string>(await schoolPollingDoController.GetAll(Convert.ToInt64(App.StudentId)));
        if (data != null)
        {
            var results = JsonConvert.DeserializeObject<List<SchoolPollingMemberDto>>(data);
            if (results.Count != 0)
            {
                await Navigation.PushModalAsync(new NewDisplayAlert("انتخابات !", "انتخابات در حال برگزاری می باشد، زمان باز شدن اپلیکیشن، مستقیما به صفحه انتخابات هدایت می شوید.", "OK"));
            }
            else
            {
                await Navigation.PushModalAsync(new NewDisplayAlert("انتخابات !", "در حال حاضر انتخاباتی وجود ندارد.", "OK"));
            }
        }
        else
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("انتخابات !", "در حال حاضر انتخاباتی وجود ندارد.", "OK"));
        }

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border30.BackgroundColor = Colors.LightGrey;
            Border30.Opacity = 0.8;
            await Task.Delay(2000);
            Border30.BackgroundColor = Colors.White;
            Border30.Opacity = 1;
        });
    }

    /// <summary>
    /// Mirrors MenuImage30_Clicked for PollingController: it shows one of two alerts and navigates
    /// nowhere.
    /// </summary>
    private async void MenuImage31_Clicked(object sender, EventArgs e)
    {
        PollingController pollingDoController = new PollingController();
        string data = JsonConvert.DeserializeObject<string>(await pollingDoController.GetAll(Convert.ToInt64(App.StudentId)));
        if (data != null)
        {
            var results = JsonConvert.DeserializeObject<List<PollingMemberDto>>(data);
            if (results.Count != 0)
            {
                await Navigation.PushModalAsync(new NewDisplayAlert("نظرسنجی !", "نظرسنجی در حال برگزاری می باشد، زمان باز شدن اپلیکیشن، مستقیما به صفحه نظرسنجی هدایت می شوید.", "OK"));
            }
            else
            {
                await Navigation.PushModalAsync(new NewDisplayAlert("نظرسنجی !", "در حال حاضر نظرسنجی فعال نمی باشد.", "OK"));
            }
        }
        else
        {
            await Navigation.PushModalAsync(new NewDisplayAlert("نظرسنجی !", "در حال حاضر نظرسنجی فعال نمی باشد.", "OK"));
        }

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border31.BackgroundColor = Colors.LightGrey;
            Border31.Opacity = 0.8;
            await Task.Delay(2000);
            Border31.BackgroundColor = Colors.White;
            Border31.Opacity = 1;
        });
    }

    private async void MenuImage32_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ConsultationBook(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border32.BackgroundColor = Colors.LightGrey;
            Border32.Opacity = 0.8;
            await Task.Delay(2000);
            Border32.BackgroundColor = Colors.White;
            Border32.Opacity = 1;
        });
    }

    private async void MenuImage33_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new AssistantBook(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border33.BackgroundColor = Colors.LightGrey;
            Border33.Opacity = 0.8;
            await Task.Delay(2000);
            Border33.BackgroundColor = Colors.White;
            Border33.Opacity = 1;
        });
    }
    /// <summary>
    /// Clears the shared App.OrderId to 0 before the order page is built, so no value from earlier
    /// is left in it.
    /// </summary>
    private async void MenuImage40_Clicked(object sender, EventArgs e)
    {
        App.OrderId = 0;
        await Navigation.PushAsync(new FoodOrderBook(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border40.BackgroundColor = Colors.LightGrey;
            Border40.Opacity = 0.8;
            await Task.Delay(2000);
            Border40.BackgroundColor = Colors.White;
            Border40.Opacity = 1;
        });
    }

    private async void MenuImage41_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PersonalNoteBook(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border41.BackgroundColor = Colors.LightGrey;
            Border41.Opacity = 0.8;
            await Task.Delay(2000);
            Border41.BackgroundColor = Colors.White;
            Border41.Opacity = 1;
        });
    }

    private async void MenuImage42_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new NewPassword(), false);

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border42.BackgroundColor = Colors.LightGrey;
            Border42.Opacity = 0.8;
            await Task.Delay(2000);
            Border42.BackgroundColor = Colors.White;
            Border42.Opacity = 1;
        });
    }
    private async void MenuImage43_Clicked(object sender, EventArgs e)
    {
        // Subscribes before the alert is pushed so its popping is observed. HandleModalPopping
        // removes the subscription when it sees this alert close.
        Application.Current.ModalPopping += HandleModalPopping;

        // Two-button alert; the choice is read afterwards from its NewDisplayAlertReturnData.
        MyModalPage = new NewDisplayAlert("خروج !", "آیا می خواهید از برنامه خارج شوید؟ ", "بله", "لغو");

        await Navigation.PushModalAsync(MyModalPage);


        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Border43.BackgroundColor = Colors.LightGrey;
            Border43.Opacity = 0.8;
            await Task.Delay(2000);
            Border43.BackgroundColor = Colors.White;
            Border43.Opacity = 1;
        });
    }
    /// <summary>
    /// Fires for every modal popped in the app, including the new-message and polling alerts, so it
    /// compares against MyModalPage and ignores the rest.
    /// </summary>
    void HandleModalPopping(object sender, ModalPoppingEventArgs e)
    {
        if (e.Modal == MyModalPage)
        {
            // Modal popped: Process results
            string returnData = MyModalPage.NewDisplayAlertReturnData;

            // Uninitialize modal page
            MyModalPage = null;

            // Unsubscribe from event
            Application.Current.ModalPopping -= HandleModalPopping;

            // Only the exact string "true" quits. Any other value, including null, leaves the app
            // running with the handler already unsubscribed.
            if (returnData == "true")
            {
                Application.Current.Quit();
            }

        }
    }
    /// <summary>
    /// Each of these three handlers only records the target in flag and shows the picker. The
    /// colour itself is applied when the picked colour changes.
    /// </summary>
    private async void TitleTextColor_Clicked(object sender, EventArgs e)
    {
        flag = 1;
        ColorPicker.IsVisible = true;
    }
    private async void TitleColor_Clicked(object sender, EventArgs e)
    {
        flag = 2;
        ColorPicker.IsVisible = true;
    }
    private async void BackGroundColor_Clicked(object sender, EventArgs e)
    {
        flag = 3;
        ColorPicker.IsVisible = true;
    }
    /// <summary>
    /// Applies the picked colour to the target chosen by flag and to this page. It then saves all
    /// three App colours, not just the changed one, so the three files always match the in-memory
    /// values.
    /// </summary>
    private async void ColorPicker_PickedColorChanged(object sender, ColorPicker.Maui.PickedColorChangedEventArgs e)
    {
        Color myColour = ColorPicker.PickedColor;
        if (flag == 1)
        {
            // Builds a new Color from the picked colour's hex text instead of storing the picker's
            // Color object. Title text and foreground share this one value.
            App.ShellTitleColor = Microsoft.Maui.Graphics.Color.FromHex(myColour.ToHex());

            Shell.SetForegroundColor(this, App.ShellTitleColor);
            Shell.SetTitleColor(this, App.ShellTitleColor);
        }
        if (flag == 2)
        {
            App.ShellBackgroundColor = Microsoft.Maui.Graphics.Color.FromHex(myColour.ToHex());
            Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        }
        if (flag == 3)
        {
            App.BackgroundColor = Microsoft.Maui.Graphics.Color.FromHex(myColour.ToHex());
            // Sets the page background along with App.BackgroundColor so the change shows at once.
            this.BackgroundColor = Microsoft.Maui.Graphics.Color.FromHex(myColour.ToHex());
        }


        // The three file names are shared with DefaultColor_Clicked.
        var FileShellTitleColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellTitleColor.txt");
        var FileShellBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellBackgroundColor.txt");
        var FileBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "BackgroundColor.txt");

        // Deleted first because File.OpenWrite does not truncate an existing file. A shorter hex
        // string would otherwise leave old trailing characters. File.Delete does nothing when the
        // file is absent.
        File.Delete(FileShellTitleColor);
        // The using declarations dispose at method end, writer before stream, which flushes the
        // buffered WriteAsync text. Each file's contents are only certain to be complete after the
        // method returns.
        using var outputStreamShellTitleColor = System.IO.File.OpenWrite(FileShellTitleColor);
        using var streamWriterShellTitleColor = new StreamWriter(outputStreamShellTitleColor);
        await streamWriterShellTitleColor.WriteAsync(App.ShellTitleColor.ToHex());

        File.Delete(FileShellBackgroundColor);
        using var outputStreamShellBackgroundColor = System.IO.File.OpenWrite(FileShellBackgroundColor);
        using var streamWriterSaveShellBackgroundColor = new StreamWriter(outputStreamShellBackgroundColor);
        await streamWriterSaveShellBackgroundColor.WriteAsync(App.ShellBackgroundColor.ToHex());

        File.Delete(FileBackgroundColor);
        using var outputStreamBackgroundColor = System.IO.File.OpenWrite(FileBackgroundColor);
        using var streamWriterBackgroundColor = new StreamWriter(outputStreamBackgroundColor);
        await streamWriterBackgroundColor.WriteAsync(App.BackgroundColor.ToHex());
    }

    /// <summary>
    /// Hides the picker but keeps flag, so a later colour change still goes to the last chosen
    /// target.
    /// </summary>
    private void CloseColor_Clicked(object sender, EventArgs e)
    {
        this.ColorPicker.IsVisible = false;
    }

    /// <summary>
    /// Restores the default colours, applies them to this page, and saves them with the same
    /// delete-then-write steps as ColorPicker_PickedColorChanged.
    /// </summary>
    private async void DefaultColor_Clicked(object sender, EventArgs e)
    {
        // Three-digit hex form, expanded by FromHex to one hex digit per channel.
        App.BackgroundColor = Microsoft.Maui.Graphics.Color.FromHex("eef");
        App.ShellBackgroundColor = Colors.Blue;
        App.ShellTitleColor = Colors.White;
        App.ShellTitleColor = Colors.White;

        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        var FileShellTitleColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellTitleColor.txt");
        var FileShellBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellBackgroundColor.txt");
        var FileBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "BackgroundColor.txt");

        // Deleted before rewriting for the same non-truncating OpenWrite reason as above.
        File.Delete(FileShellTitleColor);
        using var outputStreamShellTitleColor = System.IO.File.OpenWrite(FileShellTitleColor);
        using var streamWriterShellTitleColor = new StreamWriter(outputStreamShellTitleColor);
        await streamWriterShellTitleColor.WriteAsync(App.ShellTitleColor.ToHex());

        File.Delete(FileShellBackgroundColor);
        using var outputStreamShellBackgroundColor = System.IO.File.OpenWrite(FileShellBackgroundColor);
        using var streamWriterSaveShellBackgroundColor = new StreamWriter(outputStreamShellBackgroundColor);
        await streamWriterSaveShellBackgroundColor.WriteAsync(App.ShellBackgroundColor.ToHex());

        File.Delete(FileBackgroundColor);
        using var outputStreamBackgroundColor = System.IO.File.OpenWrite(FileBackgroundColor);
        using var streamWriterBackgroundColor = new StreamWriter(outputStreamBackgroundColor);
        await streamWriterBackgroundColor.WriteAsync(App.BackgroundColor.ToHex());
    }
}
