/*
 * Main menu page for a teacher. The constructor applies the colors held in static `App`
 * properties, shows the class name, and starts a fetch of new actions that are listed in a modal
 * alert. Each tile handler pushes its page and then greys the tile for two seconds. The three
 * color buttons set `flag` so that the picker changes one `App` color, and every pick rewrites all
 * three colors as hex text files in the app data directory. The exit tile pushes a confirmation
 * modal and listens for `ModalPopping`, which quits the app if the answer came back as "true".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using StudentApp.RestController;

namespace StudentApp.TeacherPages;

public partial class TeacherMainMenu : ContentPage
{
    /// <summary>
    /// Holds the exit confirmation page so `HandleModalPopping` can tell it apart from other modals
    /// by reference; it is set back to null once that page has been handled.
    /// </summary>
    NewDisplayAlert MyModalPage;

    /// <summary>
    /// Selects the color that `ColorPicker_PickedColorChanged` changes: 1 is title and foreground,
    /// 2 is shell background, 3 is page background. At its starting value of 0 no color changes,
    /// but the three files are still rewritten.
    /// </summary>
    int flag;

    public TeacherMainMenu()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);

        lblTitle.Text = App.ClassName;

        // Called without being awaited, because it is `async void`, so the constructor returns
        // before the request finishes. Any failure is caught and dropped inside the method, so the
        // page still opens.
        getNewAction();
    }


    public async void getNewAction()
    {
        try
        {
            NewActionController controller = new NewActionController();
            // The body is parsed twice. It is first read as a JSON string, and that string's text
            // is then parsed as the list. For example, the body "\"[{...}]\"" becomes "[{...}]"
            // and then a one-item list.
            List<NewActionDto> actions = JsonConvert.DeserializeObject<List<NewActionDto>>(JsonConvert.DeserializeObject<string>(await controller.GetAll(App.TeacherId)));

            // A null result from the inner parse (body "null") reaches this Count and throws into the
            // catch below; an empty array shows no alert.
            if (actions.Count > 0)
            {
                // Every item is copied into a new DTO with a 1-based `RowNumber` such as "1. " or
                // "2. ". Nothing is filtered out, so the count shown equals `actions.Count`.
                List<NewActionDto> noDupplicate = new List<NewActionDto>();

                int counter = 1;
                foreach (NewActionDto item in actions)
                {
                    noDupplicate.Add(new NewActionDto
                    {
                        RowNumber = (counter++).ToString() + ". ",
                        Id = item.Id,
                        Title = item.Title,
                        CreatorName = item.CreatorName,
                        Date = item.Date
                    });
                }
                // Starting from null is harmless here, because C# treats a null operand of string
                // `+` as empty. The first entry reads "1. Title", a newline, a fixed label with
                // the creator name, a newline, the date, and two newlines.
                string title = null;
                foreach (NewActionDto item in noDupplicate)
                {
                    title = title + item.RowNumber + item.Title + "\nثبت توسط: " + item.CreatorName + "\n" + item.Date + "\n\n";
                }
                // The heading carries the count; three new actions put "( 3 )" in front of the
                // fixed text. The message is the concatenated list built just above.
                await Navigation.PushModalAsync(new NewDisplayAlert("( " + noDupplicate.Count.ToString() + " ) پیام جدید دارید !", title, "OK", null));
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// These three handlers only record which color to edit and reveal the picker. The change
    /// itself happens in `ColorPicker_PickedColorChanged`, which reads `flag`.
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
    /// Runs on every picker change. It updates one `App` color and the live page, then saves all
    /// three colors, so the files always mirror the current `App` values whichever color was
    /// edited.
    /// </summary>
    private async void ColorPicker_PickedColorChanged(object sender, ColorPicker.Maui.PickedColorChangedEventArgs e)
    {
        Color pickedColor = ColorPicker.PickedColor;
        if (flag == 1)
        {
            // Title text and shell foreground share one color, so both setters below take the same
            // value.
            App.ShellTitleColor = Color.FromHex(pickedColor.ToHex());
            Shell.SetForegroundColor(this, App.ShellTitleColor);
            Shell.SetTitleColor(this, App.ShellTitleColor);

        }
        if (flag == 2)
        {
            App.ShellBackgroundColor = Color.FromHex(pickedColor.ToHex());
            Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        }
        if (flag == 3)
        {
            App.BackgroundColor = Color.FromHex(pickedColor.ToHex());
            this.BackgroundColor = Color.FromHex(pickedColor.ToHex());
        }
        // Paths in the platform app data directory. Whatever reads these files elsewhere must use
        // the same three file names.
        string TitleColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellTitleColor.txt");
        string FileShellBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellBackgroundColor.txt");
        string FileBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "BackgroundColor.txt");

        // The file is deleted first because `File.OpenWrite` does not truncate an existing file.
        // Without this, writing a shorter hex string would leave the tail of the old one in place.
        // Deleting a missing file does not throw.
        File.Delete(path: TitleColor);

        // `using var` disposes at the end of the method, so each writer is flushed and its file
        // closed only when the handler returns.
        using var outputStreamShellTitleColor = File.OpenWrite(TitleColor);
        using var streamWriterShellTitleColor = new StreamWriter(outputStreamShellTitleColor);

        await streamWriterShellTitleColor.WriteAsync(App.ShellTitleColor.ToHex());


        File.Delete(path: FileShellBackgroundColor);

        using var outputStreamShellBackgroundColor = File.OpenWrite(FileShellBackgroundColor);
        using var streamWriterSaveShellBackgroundColor = new StreamWriter(outputStreamShellBackgroundColor);

        await streamWriterSaveShellBackgroundColor.WriteAsync(App.ShellBackgroundColor.ToHex());


        File.Delete(path: FileBackgroundColor);

        using var outputStreamBackgroundColor = File.OpenWrite(FileBackgroundColor);
        using var streamWriterBackgroundColor = new StreamWriter(outputStreamBackgroundColor);

        await streamWriterBackgroundColor.WriteAsync(App.BackgroundColor.ToHex());

    }

    private void CloseColor_Clicked(object sender, EventArgs e)
    {
        ColorPicker.IsVisible = false;
    }

    /// <summary>
    /// Restores fixed defaults: page "eef" (three-digit hex), shell background blue, title white.
    /// It applies them to the page and then saves them with the same delete-then-write steps as the
    /// picker handler.
    /// </summary>
    private async void DefaultColor_Clicked(object sender, EventArgs e)
    {
        App.BackgroundColor = Color.FromHex("eef");
        App.ShellBackgroundColor = Colors.Blue;
        App.ShellTitleColor = Colors.White;
        App.ShellTitleColor = Colors.White;
        this.BackgroundColor = App.BackgroundColor;
        Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
        Shell.SetForegroundColor(this, App.ShellTitleColor);
        Shell.SetTitleColor(this, App.ShellTitleColor);
        // Same file names as the picker handler, so the defaults replace any saved custom colors.
        string TitleColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellTitleColor.txt");
        string FileShellBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "ShellBackgroundColor.txt");
        string FileBackgroundColor = Path.Combine(FileSystem.Current.AppDataDirectory, "BackgroundColor.txt");
        File.Delete(path: TitleColor);

        using var outputStreamShellTitleColor = File.OpenWrite(TitleColor);
        using var streamWriterShellTitleColor = new StreamWriter(outputStreamShellTitleColor);

        await streamWriterShellTitleColor.WriteAsync(App.ShellTitleColor.ToHex());


        File.Delete(path: FileShellBackgroundColor);

        using var outputStreamShellBackgroundColor = File.OpenWrite(FileShellBackgroundColor);
        using var streamWriterSaveShellBackgroundColor = new StreamWriter(outputStreamShellBackgroundColor);

        await streamWriterSaveShellBackgroundColor.WriteAsync(App.ShellBackgroundColor.ToHex());


        File.Delete(path: FileBackgroundColor);

        using var outputStreamBackgroundColor = File.OpenWrite(FileBackgroundColor);
        using var streamWriterBackgroundColor = new StreamWriter(outputStreamBackgroundColor);

        await streamWriterBackgroundColor.WriteAsync(App.BackgroundColor.ToHex());
    }

	/// <summary>
	/// `PushAsync` with `false` navigates without animation, and the navigation is awaited before
	/// the tile highlight starts.
	/// </summary>
	private async void MenuImage00_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherGradesBook(), false);
		// The tile is highlighted and restored from a delegate run on the main thread; the same
		// pattern repeats in every tile handler below.
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border00.BackgroundColor = Colors.LightGrey;
			Border00.Opacity = 0.8;
			// The tile stays grey and 80% opaque for 2000 ms before it is restored. A second tap
			// within that time starts another overlapping highlight on the same tile.
			await Task.Delay(2000);
			Border00.BackgroundColor = Colors.White;
			Border00.Opacity = 1.0;
		}));
	}

	private async void MenuImage01_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherPointsBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border01.BackgroundColor = Colors.LightGrey;
			Border01.Opacity = 0.8;
			await Task.Delay(2000);
			Border01.BackgroundColor = Colors.White;
			Border01.Opacity = 1.0;
		}));
	}

	private async void MenuImage02_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherAbsentsBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border02.BackgroundColor = Colors.LightGrey;
			Border02.Opacity = 0.8;
			await Task.Delay(2000);
			Border02.BackgroundColor = Colors.White;
			Border02.Opacity = 1.0;
		}));
	}

	private async void MenuImage03_Clicked(object sender, EventArgs e)
	{
		// Same push-then-highlight pattern, here for `TeacherHomeWorksBook` on tile `Border03`.
		await Navigation.PushAsync(new TeacherHomeWorksBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border03.BackgroundColor = Colors.LightGrey;
			Border03.Opacity = 0.8;
			await Task.Delay(2000);
			Border03.BackgroundColor = Colors.White;
			Border03.Opacity = 1.0;
		}));
	}

	private async void MenuImage10_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherActivityBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border10.BackgroundColor = Colors.LightGrey;
			Border10.Opacity = 0.8;
			await Task.Delay(2000);
			Border10.BackgroundColor = Colors.White;
			Border10.Opacity = 1.0;
		}));
	}

	private async void MenuImage11_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherExamDateBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border11.BackgroundColor = Colors.LightGrey;
			Border11.Opacity = 0.8;
			await Task.Delay(2000);
			Border11.BackgroundColor = Colors.White;
			Border11.Opacity = 1.0;
		}));
	}

	private async void MenuImage12_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherEducationBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border12.BackgroundColor = Colors.LightGrey;
			Border12.Opacity = 0.8;
			await Task.Delay(2000);
			Border12.BackgroundColor = Colors.White;
			Border12.Opacity = 1.0;
		}));
	}

	private async void MenuImage13_Clicked(object sender, EventArgs e)
	{
		// Same pattern for `TeacherEnterClass` on tile `Border13`.
		await Navigation.PushAsync(new TeacherEnterClass(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border13.BackgroundColor = Colors.LightGrey;
			Border13.Opacity = 0.8;
			await Task.Delay(2000);
			Border13.BackgroundColor = Colors.White;
			Border13.Opacity = 1.0;
		}));
	}

	private async void MenuImage20_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherMessagesBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border20.BackgroundColor = Colors.LightGrey;
			Border20.Opacity = 0.8;
			await Task.Delay(2000);
			Border20.BackgroundColor = Colors.White;
			Border20.Opacity = 1.0;
		}));
	}

	private async void MenuImage21_Clicked(object sender, EventArgs e)
	{
        // Same pattern for `TeacherExamSheet` on tile `Border21`.
        await Navigation.PushAsync(new TeacherExamSheet(), false);
        await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border21.BackgroundColor = Colors.LightGrey;
			Border21.Opacity = 0.8;
			await Task.Delay(2000);
			Border21.BackgroundColor = Colors.White;
			Border21.Opacity = 1.0;
		}));
	}

	private async void MenuImage22_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new TeacherReportsBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border22.BackgroundColor = Colors.LightGrey;
			Border22.Opacity = 0.8;
			await Task.Delay(2000);
			Border22.BackgroundColor = Colors.White;
			Border22.Opacity = 1.0;
		}));
	}

	private async void MenuImage23_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new PersonalNoteBook(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border23.BackgroundColor = Colors.LightGrey;
			Border23.Opacity = 0.8;
			await Task.Delay(2000);
			Border23.BackgroundColor = Colors.White;
			Border23.Opacity = 1.0;
		}));
	}

	private async void MenuImage30_Clicked(object sender, EventArgs e)
	{
		// Same pattern for `NewPassword` on tile `Border30`.
		await Navigation.PushAsync(new NewPassword(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border30.BackgroundColor = Colors.LightGrey;
			Border30.Opacity = 0.8;
			await Task.Delay(2000);
			Border30.BackgroundColor = Colors.White;
			Border30.Opacity = 1.0;
		}));
	}

	private async void MenuImage31_Clicked(object sender, EventArgs e)
	{
		// Same pattern for `Teachers` on tile `Border31`.
		await Navigation.PushAsync(new Teachers(), false);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border31.BackgroundColor = Colors.LightGrey;
			Border31.Opacity = 0.8;
			await Task.Delay(2000);
			Border31.BackgroundColor = Colors.White;
			Border31.Opacity = 1.0;
		}));
	}

	/// <summary>
	/// Unlike the other tiles, this one shows a confirmation modal instead of a page.
	/// </summary>
	private async void MenuImage32_Clicked(object sender, EventArgs e)
	{
		// The handler is subscribed before the modal is pushed so it can observe that modal
		// closing. A subscription is added on every tap, and each matched close removes one.
		Application.Current.ModalPopping += HandleModalPopping;
		// The buttons read "بله" (yes) and "لغو" (cancel). The answer is read back from
		// `NewDisplayAlertReturnData` when the page pops.
		MyModalPage = new NewDisplayAlert("خروج !", "آیا می خواهید از برنامه خارج شوید؟ ", "بله", "لغو");
		await Navigation.PushModalAsync(MyModalPage);
		await MainThread.InvokeOnMainThreadAsync(new Func<Task>(async delegate
		{
			Border32.BackgroundColor = Colors.LightGrey;
			Border32.Opacity = 0.8;
			await Task.Delay(2000);
			Border32.BackgroundColor = Colors.White;
			Border32.Opacity = 1.0;
		}));
	}

	/// <summary>
	/// Fires for every modal popped in the app, including the new-actions alert, so the reference
	/// check keeps only the exit page. The field is cleared and the handler unsubscribed before the
	/// answer is acted on.
	/// </summary>
	private void HandleModalPopping(object sender, ModalPoppingEventArgs e)
	{
        if (e.Modal == MyModalPage)
        {
            string NewDisplayAlertReturnData = MyModalPage.NewDisplayAlertReturnData;
            MyModalPage = null;
            Application.Current.ModalPopping -= HandleModalPopping;
            // Only the exact string "true" quits; any other value, including null, leaves the app
            // running.
            if (NewDisplayAlertReturnData == "true")
            {
                Application.Current.Quit();
            }
        }
    }

    /// <summary>
    /// Shape of one action as deserialized from the server. `RowNumber` is filled in by
    /// `getNewAction` while copying, replacing any value the server sent.
    /// </summary>
    public class NewActionDto
    {
        public int Id { get; set; }
        public string RowNumber { get; set; }
        public string Title { get; set; }
        public string CreatorName { get; set; }
        public string Date { get; set; }
    }

}
