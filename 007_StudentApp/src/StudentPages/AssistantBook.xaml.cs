/*
 * Loads a student's assistant entries from AssistantController and lists them with row numbers and
 * Persian-calendar dates. The constructor applies the app's theme colors, then starts the load
 * without awaiting it. getAssistant unwraps a JSON string holding a JSON array, reshapes each
 * entry for display and hides the activity indicator.
 */
using Newtonsoft.Json;
using StudentApp.RestController;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace StudentApp.StudentPages
{
    public partial class AssistantBook : ContentPage
    {
        public AssistantBook()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = App.BackgroundColor;
            Shell.SetBackgroundColor(this, App.ShellBackgroundColor);
            Shell.SetForegroundColor(this, App.ShellTitleColor);
            Shell.SetTitleColor(this, App.ShellTitleColor);
            getAssistant();
        }

        /// <summary>
        /// Serves both as the deserialized server record and as the display row, so RowNumber and
        /// RegistrationDate are strings that can hold formatted text.
        /// </summary>
        public class AssistantDto
        {
            public string RowNumber { get; set; }
            public int Type { get; set; }
            public string Body { get; set; }
            public string RegistrationDate { get; set; }
        }

        public async void getAssistant()
        {
            AssistantController cqc = new AssistantController();
            // The response is a JSON string whose content is itself JSON, so it is decoded here
            // and again into the list below.
            var res = JsonConvert.DeserializeObject<string>(await cqc.GetAll(Convert.ToInt64(App.StudentId)));
            // On a null payload the spinner stops and the list keeps its previous source.
            if (res == null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                return;
            }
            List<AssistantDto> list = JsonConvert.DeserializeObject<List<AssistantDto>>(res);

            List<AssistantDto> li = new List<AssistantDto>();
            int rowNumber = 1;
            foreach (var item in list)
            {
                PersianCalendar pc = new PersianCalendar();
                DateTime dt = Convert.ToDateTime(item.RegistrationDate);

                int date = pc.GetYear(dt);
                int month = pc.GetMonth(dt);
                int day = pc.GetDayOfMonth(dt);
                // Zero-pads the Persian date, so 21 March 2021 becomes "1400/01/01".
                string res1 = date.ToString("0000") + "/" + month.ToString("00") + "/" + day.ToString("00");

                // Rows are numbered from 1 with a trailing dot: "1.", "2.", and so on.
                li.Add(new AssistantDto()
                {
                    RowNumber = (rowNumber++).ToString() + ".",
                    Type = item.Type,
                    Body = item.Body,
                    RegistrationDate = res1,
                });
            }

            AssistantListView.ItemsSource = li.ToList();

            if (li != null)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
        }
    }
}
