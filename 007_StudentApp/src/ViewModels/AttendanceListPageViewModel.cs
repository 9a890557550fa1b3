/*
 * Backs the attendance list page: it loads a student's attendance records and summary through
 * AttendanceDataAccess, exposes them as bindable properties, and switches between the
 * list-plus-chart view and a no-data label. The expected order is GetUserDetail to copy the
 * selected student's Id, then GetAttendanceList, then ChartValue, because the chart reads the
 * summary and the colour strings that the load sets. Pull-to-refresh runs RefreshCommand, which
 * reloads through GetRefreshAttendanceList without the loader overlay. Every public property
 * raises PropertyChanged through BaseViewModel.SetProperty, so bound views update as each one is
 * assigned.
 */
using StudentApp.DataAccess;
using StudentApp.Helpers;
using StudentApp.Interfaces;
using StudentApp.Models;
using StudentApp.SupportingFiles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microcharts;
using SkiaSharp;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using StudentApp.Views;

namespace StudentApp.ViewModels
{
    public class AttendanceListPageViewModel : BaseViewModel
    {
        string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public AttendanceListPageViewModel()
        {
            // The command is created once here; the page's refresh control invokes it, and
            // RefreshAction clears IsRefreshing when the reload ends.
            RefreshCommand = new Command(RefreshAction);
        }

        /// <summary>
        /// True while a pull-to-refresh reload is running; in this class only RefreshAction sets
        /// and clears it.
        /// </summary>
        bool _IsRefreshing;
        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set { SetProperty(ref _IsRefreshing, value); }
        }


        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Hex colour strings for the four summary categories. The load methods store them with a
        /// leading '#', and GetChart later parses them.
        /// </summary>
        string _PresentPercentageColor;
        public string PresentPercentageColor
        {
            get { return _PresentPercentageColor; }
            set { SetProperty(ref _PresentPercentageColor, value); }
        }

        string _AuthorisedAbsencePercentageColor;
        public string AuthorisedAbsencePercentageColor
        {
            get { return _AuthorisedAbsencePercentageColor; }
            set { SetProperty(ref _AuthorisedAbsencePercentageColor, value); }
        }

        string _UnauthorisedAbsencePercentageColor;
        public string UnauthorisedAbsencePercentageColor
        {
            get { return _UnauthorisedAbsencePercentageColor; }
            set { SetProperty(ref _UnauthorisedAbsencePercentageColor, value); }
        }

        string _LatePercentageColor;
        public string LatePercentageColor
        {
            get { return _LatePercentageColor; }
            set { SetProperty(ref _LatePercentageColor, value); }
        }

        /// <summary>
        /// Set to true only when the last load returned at least one attendance detail.
        /// </summary>
        bool _chartVisible;
        public bool ChartVisible
        {
            get { return _chartVisible; }
            set { SetProperty(ref _chartVisible, value); }
        }


        /// <summary>
        /// Percentage texts copied verbatim from AttendanceSummary; they keep their previous values
        /// when a load returns no details or no summary.
        /// </summary>
        string _DisplayPresentPercentage;
        public string DisplayPresentPercentage
        {
            get { return _DisplayPresentPercentage; }
            set { SetProperty(ref _DisplayPresentPercentage, value); }
        }

        string _DisplayAuthorisedAbsencePercentage;
        public string DisplayAuthorisedAbsencePercentage
        {
            get { return _DisplayAuthorisedAbsencePercentage; }
            set { SetProperty(ref _DisplayAuthorisedAbsencePercentage, value); }
        }

        string _DisplayUnauthorisedAbsencePercentage;
        public string DisplayUnauthorisedAbsencePercentage
        {
            get { return _DisplayUnauthorisedAbsencePercentage; }
            set { SetProperty(ref _DisplayUnauthorisedAbsencePercentage, value); }
        }

        string _DisplayLatePercentage;
        public string DisplayLatePercentage
        {
            get { return _DisplayLatePercentage; }
            set { SetProperty(ref _DisplayLatePercentage, value); }
        }

        /// <summary>
        /// Chart entries built by GetChart; null until ChartValue runs.
        /// </summary>
        private List<Microcharts.Entry> chartItems;
        public List<Microcharts.Entry> ChartItems
        {
            get { return chartItems; }
            set { SetProperty(ref chartItems, value); }
        }



        /// <summary>
        /// The list starts visible and the label hidden, so the page shows the list area until the
        /// first load decides otherwise.
        /// </summary>
        bool _listViewIsVisible = true;
        public bool ListViewIsVisible
        {
            get { return _listViewIsVisible; }
            set { SetProperty(ref _listViewIsVisible, value); }
        }

        bool _labelIsVisible;
        public bool LabelIsVisible
        {
            get { return _labelIsVisible; }
            set { SetProperty(ref _labelIsVisible, value); }
        }


        /// <summary>
        /// Localized no-data text resolved once when the view model is built; the load methods
        /// reassign it from the current culture when the result is empty.
        /// </summary>
        string _labelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
        public string LabelMessage
        {
            get { return _labelMessage; }
            set { SetProperty(ref _labelMessage, value); }
        }

        /// <summary>
        /// Student Id as a string, filled by GetUserDetail and passed to the attendance API; it
        /// stays null if no student was selected.
        /// </summary>
        string _id;
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }


        /// <summary>
        /// Raw API result; GetChart reads its AttendanceSummary directly.
        /// </summary>
        AttendanceDataModel attendanceItems;
        public AttendanceDataModel AttendanceItems
        {
            get { return attendanceItems; }
            set { SetProperty(ref attendanceItems, value); }
        }

        /// <summary>
        /// Full load with the loader overlay: refresh the token, fetch, rewrite period labels, then
        /// set visibility, percentages and colours. Any exception, including a null result or a
        /// null colour string, is logged and the overlay hidden, and properties assigned before the
        /// failure keep their new values.
        /// </summary>
        public async Task GetAttendanceList()
        {
            try
            {
                DependencyService.Get<ILoaderInterface>().Show("");
                // The token must be current before the API call, so it is awaited first.
                await Global.GetToken();
                AttendanceItems = await AttendanceDataAccess.CallAPIToGetAttendance(Id);

                // Each Replace is ordinal and case-sensitive, and they run in sequence, so later
                // ones also see text produced by earlier ones. Example: a Period of "AM Reg"
                // becomes the Change_AMTitle resource followed by " Reg". The last step
                // capitalises every "fo" anywhere in the text, not only at word starts.
                foreach (var item in AttendanceItems.AttendanceDetails)
                {

                    item.Period = item.Period.Replace("AM", StudentApp.Resources.AppResources.Change_AMTitle);
                    item.Period = item.Period.Replace("PM", StudentApp.Resources.AppResources.Change_PMTitle);
                    item.Period = item.Period.Replace("Ar y", StudentApp.Resources.AppResources.Change_AMTitle);
                    item.Period = item.Period.Replace("Pm", StudentApp.Resources.AppResources.Change_PMTitle);
                    item.Period = item.Period.Replace("pm", StudentApp.Resources.AppResources.Change_PMTitle);
                    item.Period = item.Period.Replace("Test", StudentApp.Resources.AppResources.Change_TestTitle);
                    item.Period = item.Period.Replace("fo", "Fo");
                }
                // Emptiness is judged by the detail list; a null AttendanceDetails would already
                // have thrown in the loop above.
                if (AttendanceItems.AttendanceDetails.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                    ChartVisible = false;
                }
                else
                {
                    ChartVisible = true;
                    ListViewIsVisible = true;
                    LabelIsVisible = false;

                    // Without a summary, the percentages and colours from the previous load
                    // remain.
                    if (AttendanceItems.AttendanceSummary != null)
                    {
                        DisplayLatePercentage = AttendanceItems.AttendanceSummary.DisplayLatePercentage;
                        DisplayPresentPercentage = AttendanceItems.AttendanceSummary.DisplayPresentPercentage;
                        DisplayAuthorisedAbsencePercentage = AttendanceItems.AttendanceSummary.DisplayAuthorisedAbsencePercentage;
                        DisplayUnauthorisedAbsencePercentage = AttendanceItems.AttendanceSummary.DisplayUnauthorisedAbsencePercentage;

                        // Colours may arrive with or without '#', and both forms are normalised to
                        // start with it. Example: "00FF00" becomes "#00FF00", while "#00FF00" is
                        // kept as is. A null colour throws at StartsWith and ends in the catch.
                        if (AttendanceItems.AttendanceSummary.PresentMarkColour.StartsWith("#"))
                        {
                            PresentPercentageColor = AttendanceItems.AttendanceSummary.PresentMarkColour;
                        }
                        else
                        {
                            PresentPercentageColor = "#" + AttendanceItems.AttendanceSummary.PresentMarkColour;
                        }

                        if (AttendanceItems.AttendanceSummary.AuthorisedAbsenceMarkColour.StartsWith("#"))
                        {
                            AuthorisedAbsencePercentageColor = AttendanceItems.AttendanceSummary.AuthorisedAbsenceMarkColour;
                        }
                        else
                        {
                            AuthorisedAbsencePercentageColor = "#" + AttendanceItems.AttendanceSummary.AuthorisedAbsenceMarkColour;
                        }

                        if (AttendanceItems.AttendanceSummary.UnauthorisedAbsenceMarkColour.StartsWith("#"))
                        {
                            UnauthorisedAbsencePercentageColor = AttendanceItems.AttendanceSummary.UnauthorisedAbsenceMarkColour;
                        }
                        else
                        {
                            UnauthorisedAbsencePercentageColor = "#" + AttendanceItems.AttendanceSummary.UnauthorisedAbsenceMarkColour;
                        }

                        if (AttendanceItems.AttendanceSummary.LateMarkColour.StartsWith("#"))
                        {
                            LatePercentageColor = AttendanceItems.AttendanceSummary.LateMarkColour;
                        }
                        else
                        {
                            LatePercentageColor = "#" + AttendanceItems.AttendanceSummary.LateMarkColour;
                        }

                    }
                }

                // Hidden here on success and in the catch on failure, so the overlay is closed on
                // both paths.
                DependencyService.Get<ILoaderInterface>().Hide();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);
               
                DependencyService.Get<ILoaderInterface>().Hide();

            }

        }


        /// <summary>
        /// Copies the selected student's numeric Id into Id. With no selected student nothing
        /// happens; with Id 0 an alert is shown and Id keeps its old value. The alert is not
        /// awaited, so the method returns while it is still open.
        /// </summary>
        public void GetUserDetail()
        {
            if (Global.SelectedUserDetailModel != null)
            {
                if (Global.SelectedUserDetailModel.Id != 0)
                {
                    Id = Global.SelectedUserDetailModel.Id.ToString();
                }
                else
                {
                    var Message = LocalizationResourceManager.Current["Common_DataNotFound"];
                    var Ok = LocalizationResourceManager.Current["Common_OK"];
                    Application.Current.MainPage.DisplayAlert(" ", Message, Ok);
                }
            }

        }

        /// <summary>
        /// Builds four entries in the order present, late, authorised absence, unauthorised
        /// absence, each coloured by parsing the matching colour property. It relies on
        /// GetAttendanceList having set AttendanceItems, its summary and all four colours first. A
        /// null AttendanceItems or summary throws, and nothing here catches it.
        /// </summary>
        public List<Microcharts.Entry> GetChart()
        {
            var entries = new List<Microcharts.Entry>
                {
                    new Microcharts.Entry(AttendanceItems.AttendanceSummary.Present)
                    {
                        Color = SKColor.Parse(PresentPercentageColor),
                    },
                    new Microcharts.Entry(AttendanceItems.AttendanceSummary.Lates)
                    {
                       Color = SKColor.Parse(LatePercentageColor),
                    },
                    new Microcharts.Entry(AttendanceItems.AttendanceSummary.AuthorisedAbsences)
                    {
                        Color =  SKColor.Parse(AuthorisedAbsencePercentageColor),
                    },
                    new Microcharts.Entry(AttendanceItems.AttendanceSummary.UnauthorisedAbsences)
                    {
                        Color = SKColor.Parse(UnauthorisedAbsencePercentageColor),
                    },
                };

            return entries;
        }

        /// <summary>
        /// Assigning the list raises PropertyChanged for ChartItems, so bindings to it pick up the
        /// new entries.
        /// </summary>
        public void ChartValue()
        {
            ChartItems = GetChart();
        }

        /// <summary>
        /// async void because it is the Command's handler. IsRefreshing is reset after the await,
        /// which relies on GetRefreshAttendanceList catching its own exceptions.
        /// </summary>
        public async void RefreshAction()
        {
            IsRefreshing = true;
            await GetRefreshAttendanceList();
            IsRefreshing = false;
        }

        /// <summary>
        /// Reload used by pull-to-refresh, with the same fetch, visibility, percentage and colour
        /// steps as GetAttendanceList. It shows no loader and does not rewrite Period labels, so
        /// refreshed periods keep the text the API sent.
        /// </summary>
        public async Task GetRefreshAttendanceList()
        {

            try
            {
                await Global.GetToken();
                AttendanceItems = await AttendanceDataAccess.CallAPIToGetAttendance(Id);
               
               
                if (AttendanceItems.AttendanceDetails.Count == 0)
                {
                    LabelMessage = LocalizationResourceManager.Current["Common_NoDataAvailable"];
                    ListViewIsVisible = false;
                    LabelIsVisible = true;
                    ChartVisible = false;
                }
                else
                {
                    ChartVisible = true;
                    ListViewIsVisible = true;
                    LabelIsVisible = false;

                    if (AttendanceItems.AttendanceSummary != null)
                    {
                        DisplayLatePercentage = AttendanceItems.AttendanceSummary.DisplayLatePercentage;
                        DisplayPresentPercentage = AttendanceItems.AttendanceSummary.DisplayPresentPercentage;
                        DisplayAuthorisedAbsencePercentage = AttendanceItems.AttendanceSummary.DisplayAuthorisedAbsencePercentage;
                        DisplayUnauthorisedAbsencePercentage = AttendanceItems.AttendanceSummary.DisplayUnauthorisedAbsencePercentage;

                        if (AttendanceItems.AttendanceSummary.PresentMarkColour.StartsWith("#"))
                        {
                            PresentPercentageColor = AttendanceItems.AttendanceSummary.PresentMarkColour;
                        }
                        else
                        {
                            PresentPercentageColor = "#" + AttendanceItems.AttendanceSummary.PresentMarkColour;
                        }

                        if (AttendanceItems.AttendanceSummary.AuthorisedAbsenceMarkColour.StartsWith("#"))
                        {
                            AuthorisedAbsencePercentageColor = AttendanceItems.AttendanceSummary.AuthorisedAbsenceMarkColour;
                        }
                        else
                        {
                            AuthorisedAbsencePercentageColor = "#" + AttendanceItems.AttendanceSummary.AuthorisedAbsenceMarkColour;
                        }

                        if (AttendanceItems.AttendanceSummary.UnauthorisedAbsenceMarkColour.StartsWith("#"))
                        {
                            UnauthorisedAbsencePercentageColor = AttendanceItems.AttendanceSummary.UnauthorisedAbsenceMarkColour;
                        }
                        else
                        {
                            UnauthorisedAbsencePercentageColor = "#" + AttendanceItems.AttendanceSummary.UnauthorisedAbsenceMarkColour;
                        }

                        if (AttendanceItems.AttendanceSummary.LateMarkColour.StartsWith("#"))
                        {
                            LatePercentageColor = AttendanceItems.AttendanceSummary.LateMarkColour;
                        }
                        else
                        {
                            LatePercentageColor = "#" + AttendanceItems.AttendanceSummary.LateMarkColour;
                        }

                    }
                }

            }

            catch (Exception ex)
            {
                LoggerHelper.LogException(ex);

                // Hides the overlay in case another call left it showing; this method never shows
                // it.
                DependencyService.Get<ILoaderInterface>().Hide();

            }

        }

    }
}
