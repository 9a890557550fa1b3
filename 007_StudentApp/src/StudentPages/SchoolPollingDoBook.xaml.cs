/*
 * Loads the current student's poll candidates, numbers them and shows them in a list. Each
 * checkbox change is sent back to the server, and the server's reply is shown in a modal alert.
 * Both steps call SchoolPollingDoController.GetAll with the student id: the arguments 0, 0 fetch
 * the list, while a 1 or 0 flag plus a candidate id sends a selection or its removal. Replies are
 * JSON strings that contain JSON, so they are deserialized twice. Attached files open either in
 * the launcher or in the browser.
 */
using StudentApp.DTO;
using StudentApp.RestController;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

using System.Linq;
using Convert = System.Convert;

namespace StudentApp.StudentPages
{
    public partial class SchoolPollingDoBook : ContentPage
    {
        public SchoolPollingDoBook()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
            this.BackgroundColor = App.BackgroundColor;
            Shell.SetForegroundColor(this, App.ShellTitleColor);
            Shell.SetTitleColor(this, App.ShellTitleColor);
            // A constructor cannot await, so the load runs as async void and catches its own
            // exceptions.
            getSchoolPollingDo();
        }

        public async void getSchoolPollingDo()
        {
            try
            {
                SchoolPollingDoController controller = new SchoolPollingDoController();
                // The reply is a JSON-encoded string, so this first pass only unwraps the inner
                // JSON text.
                string jsonResult = JsonConvert.DeserializeObject<string>(await controller.GetAll(Convert.ToInt64(App.StudentId), 0, 0));
                // On a null reply the spinner and the Close button are hidden and the list stays
                // empty.
                if (jsonResult == null)
                {
                    activityIndicator.IsRunning = false;
                    activityIndicator.IsVisible = false;
                    Close.IsVisible = false;
                    return;
                }

                List<SchoolPollingMemberDto> schoolPollingMemberDtos = JsonConvert.DeserializeObject<List<SchoolPollingMemberDto>>(jsonResult);
                List<SchoolPollingMemberDto> schoolPollingMemberDtosNew = new List<SchoolPollingMemberDto>();

                // The allowed count comes from the first candidate's PollCount. With an empty list
                // the ?. yields null, so that part of the title is blank.
                lblTitle.Text = "صفحه انتخابات : انتخاب مجاز " + schoolPollingMemberDtos.FirstOrDefault()?.PollCount.ToString() + " نفر از " + schoolPollingMemberDtos.Count.ToString() + " کاندید";
                int index = 1;
                foreach (SchoolPollingMemberDto item in schoolPollingMemberDtos)
                {
                    // Each item is copied into a new DTO so RowNumber reads "1.", "2." and so on.
                    // Only the fields listed here carry over.
                    schoolPollingMemberDtosNew.Add(new SchoolPollingMemberDto { RowNumber = (index++) + ".", PollCount = item.PollCount, Id = item.Id, FullName = item.FullName, Description = item.Description, Image = item.Image, VideoImageDownloadFile = item.VideoImageDownloadFile });
                }
                SchoolPollingDoListView.ItemsSource = schoolPollingMemberDtosNew.ToList();

                if (schoolPollingMemberDtosNew != null)
                {
                    activityIndicator.IsRunning = false;
                    activityIndicator.IsVisible = false;
                }
            }
            catch (Exception)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                await Navigation.PushModalAsync(new NewDisplayAlert("خطا !", "مشکلی در دریافت اطلاعات به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
            }
        }

        private async void BtnAttachedFile_Clicked(object sender, EventArgs e)
        {
            string filePath = ((ImageButton)sender).CommandParameter.ToString();

            try
            {
                // The path is tested for these substrings anywhere in it, not just as an
                // extension, so a folder name containing "doc" also routes to the launcher.
                if (filePath.ToLower().Contains("pdf") || filePath.ToLower().Contains("xls") || filePath.ToLower().Contains("ppt") || filePath.ToLower().Contains("doc"))
                {
                    await Launcher.OpenAsync(filePath);
                }
                else
                {
                    await Browser.Default.OpenAsync(filePath);
                }
            }
            catch (Exception ex)
            {
                await Navigation.PushModalAsync(new NewDisplayAlert("بازکردن فایل !", "مشکلی در باز کردن فایل پیوست شده به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
            }
        }

        private async void BtnCheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                // The checkbox's BindingContext must convert to the candidate id, or the catch
                // shows the error alert.
                int Id = Convert.ToInt32(((CheckBox)sender).BindingContext);
                SchoolPollingDoController controller = new SchoolPollingDoController();
                // A checked box sends 1 and an unchecked box sends 0. The server's unwrapped reply
                // is shown verbatim.
                string jsonResult = JsonConvert.DeserializeObject<string>(await controller.GetAll(Convert.ToInt64(App.StudentId), e.Value == true ? 1 : 0, Id));
                await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه انتخاب !", jsonResult, "OK"));
            }
            catch (Exception)
            {
                await Navigation.PushModalAsync(new NewDisplayAlert("نتیجه انتخاب !", "مشکلی در ثبت انتخاب به وجود آمد، لطفا دوباره تلاش کنید.", "OK"));
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            // The pop is not awaited, so the handler returns before navigation completes.
            Navigation.PopAsync();
        }
    }
}
