/*
 * Data shapes for school clubs and trips. ClubDetails and ClubInformation reformat dates and
 * localize day names through LocalizationHelper on each read, while wrapper classes group them
 * into lists. Parse fills StudentsClubsAndTrips field by field from a JSON token. For waiting-list
 * entries it reads a different date key and records that choice in IsWaitingState. Computed
 * properties keep no cached state, so they reflect the current culture and field values at each
 * access.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StudentApp.Helpers;
using StudentApp.SupportingFiles;
using System;
using System.Collections.Generic;

namespace StudentApp.Models.Clubs
{
    public class ClubDetails
    {
        public int ClubID { get; set; }
        public string ClubName { get; set; }
        public string Teacher { get; set; }
        public string NextSession { get; set; }

        /// <summary>
        /// Parses the stored text with DateTime.Parse under the current culture and outputs it as
        /// day/month/year with 24-hour time. If parsing throws, including when NextSession is null,
        /// the raw stored value is returned.
        /// </summary>
        public string NextSessionFormatted
        {
            get
            {
                try
                {
                    var nextSession = DateTime.Parse(NextSession);
                    return nextSession.ToString("dd/MM/yyyy HH:mm");
                }
                catch (Exception)
                {
                    return NextSession;
                }
            }
        }

        public DateTime StartTime { get; set; }
        public int Duration { get; set; }
        public string SpacesAvailable { get; set; }
        public string Room { get; set; }
        public int SessionLength { get; set; }
        /// <summary>
        /// Holds the day exactly as set. The getter localizes on every read, so anything reading
        /// DayOfTheWeek gets translated text, not the stored value.
        /// </summary>
        private string _dayOfTheWeek;
        public string DayOfTheWeek
        {
            get
            {
                return LocalizationHelper.GetLocalizedDayString(_dayOfTheWeek);
            }
            set
            {
                _dayOfTheWeek = value;
            }
        }
    }

    public class ClubInformation
    {
        public int CollectionID { get; set; }
        public string CollectionName { get; set; }
        public string CollectionDescription { get; set; }
        public string CollectionTypeName { get; set; }
        public string StaffName { get; set; }
        public DateTime StartTime { get; set; }
        public int SessionLength { get; set; }
        public string Price { get; set; }
        public int MembershipLimit { get; set; }
        public int ReservedSpaces { get; set; }
        public int StudentCount { get; set; }
        public string SpacesAvailable { get; set; }
        public bool IsWaitingListEnabled { get; set; }
        /// <summary>
        /// The getter uses the short-name form. A value such as "Wed 16:00" keeps its tail, and
        /// only the leading abbreviation is translated.
        /// </summary>
        private string _dayOfWeek;
        public string DayOfWeek
        {
            get
            {
                return LocalizationHelper.GetLocalizedShortDayString(_dayOfWeek);
            }
            set
            {
                _dayOfWeek = value;
            }
        }
    }

    public class ClubAttachment
    {
        public int ClubAttachmentID { get; set; }
        public int ClubID { get; set; }
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
    }

    /// <summary>
    /// Groups club rows into three separate lists: available, enrolled and waiting-list.
    /// </summary>
    public class ClubsViewModel
    {
        public List<ClubDetails> AvailableClubs { get; set; }
        public List<ClubDetails> EnrolledClubs { get; set; }
        public List<ClubDetails> WaitingListClubs { get; set; }
    }

    public class ClubDetailResponse
    {
        public List<ClubDetails> Table { get; set; }
    }

    public class ClubInformationViewModel
    {
        public ClubInformation ClubInformation { get; set; }
        public List<ClubAttachment> ClubAttachmentList { get; set; }
    }

    public class StudentsClubsAndTrips
    {

        public int ClubID { get; set; }
        public string ClubName { get; set; }
        public string Teacher { get; set; }

        public DateTime NextSession { get; set; }

        /// <summary>
        /// An unset (default) DateTime gives "". A value whose hour, minute and second are all zero
        /// shows the date only; milliseconds are not checked. Any other value shows the date plus
        /// HH:mm:ss, so 14:30:00 keeps its time.
        /// </summary>
        public string NextSessionDateTimeString
        {
            get
            {
                if (NextSession == default)
                {
                    return "";
                }
                else if (NextSession.Second == 0 &&
                    NextSession.Minute == 0 &&
                    NextSession.Hour == 0)
                {
                    return NextSession.ToString("dd/MM/yyyy");
                }
                return NextSession.ToString("dd/MM/yyyy HH:mm:ss");
            }
        }

        public DateTime StartTime { get; set; }
        public int SessionLength { get; set; }

        /// <summary>
        /// True only when SessionLength is positive. Zero or a negative value hides the label.
        /// </summary>
        public bool ShouldShowSessionLabel
        {
            get
            {
                if (SessionLength <= 0)
                    return false;

                return true;
            }
        }

        public string Room { get; set; }
        public double Cost { get; set; }
        public int ContactTeacher { get; set; }
        public string DayOfTheWeek { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Price { get; set; }
        public bool IsWaitingState { get; set; }
        public bool IsOutstandingDeposit { get; set; }
        public bool IsTrip { get; set; }


        /// <summary>
        /// Reads each field by JSON key through the Common helpers. With isWaitingList true,
        /// NextSession comes from "SessionDate" instead of "NextSession", and the flag is stored in
        /// IsWaitingState. Unlike ClubDetails, DayOfTheWeek is kept here exactly as received,
        /// without localization.
        /// </summary>
        public void Parse(JToken data,bool isWaitingList=false)
        {
            ClubID = Common.CheckNullValueForInt(data, "ClubID");
            ClubName = Common.CheckNullValueForString(data, "ClubName");
            Teacher = Common.CheckNullValueForString(data, "Teacher");
            if (isWaitingList)
            {
                NextSession = Common.CheckNullValueForDateTime(data, "SessionDate");
            }
            else
            {
                NextSession = Common.CheckNullValueForDateTime(data, "NextSession");
            }
            StartTime = Common.CheckNullValueForDateTime(data, "StartTime");
            SessionLength = Common.CheckNullValueForInt(data, "SessionLength");
            Room = Common.CheckNullValueForString(data, "Room");
            Cost = Common.CheckNullValueForDouble(data, "Cost");
            ContactTeacher = Common.CheckNullValueForInt(data, "ContactTeacher");
            DayOfTheWeek = Common.CheckNullValueForString(data, "DayOfTheWeek");
            StartDate = Common.CheckNullValueForDateTime(data, "StartDate");
            EndDate = Common.CheckNullValueForDateTime(data, "EndDate");
            Price = Common.CheckNullValueForString(data, "Price");
            IsOutstandingDeposit = Common.CheckNullValueForBool(data, "IsOutstandingDeposit");
            IsTrip = Common.CheckNullValueForBool(data, "IsTrip");
            IsWaitingState = isWaitingList;
        }
    }
}
