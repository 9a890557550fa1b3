/*
 * Backs one entry in a recent-activity feed: setting ActivityTypeID picks the entry's type name
 * and icon, and DisplayTitle fills the activity title into a message template. Icon and
 * RecentActivityTypeName are written through BaseViewModel.SetProperty as a side effect of setting
 * the ID.
 */
using StudentApp.Helpers;
using StudentApp.ViewModels;
using System;

namespace StudentApp.Models
{
    public class RecentActivityDataModel : BaseViewModel
    {
        public DateTime ActivityDate { get; set; }
        public string MessageFormat { get; set; }
        public string ActivityTitle { get; set; }

        /// <summary>
        /// Icon shown until an ActivityTypeID with its own icon is set.
        /// </summary>
        private string _icon = "lessonplan.png";
        int activityTypeID;


        /// <summary>
        /// Known IDs are 1, 2, 3, 5 and 6; any other value, such as 4, stores the ID but keeps the
        /// previous type name and icon, which start as null and the lesson plan icon.
        /// </summary>
        public int ActivityTypeID
        {
            get
            {
                return activityTypeID;
            }
            set
            {
                SetProperty(ref activityTypeID, value);

                if(ActivityTypeID == 1)
                {
                    RecentActivityTypeName = "LessonPlan";
                    Icon = "lessonplan.png";
                }

                if (ActivityTypeID == 2)
                {
                    RecentActivityTypeName = "Homework";
                    Icon = "homework.png";
                }

                if (ActivityTypeID == 3)
                {
                    RecentActivityTypeName = "Quizzes";
                    Icon = "quizrecent.png";
                }         
                
                if (ActivityTypeID == 5)
                {
                    RecentActivityTypeName = "News";
                    Icon = "newsdash.png";
                }

                if (ActivityTypeID == 6)
                {
                    RecentActivityTypeName = "Forums";
                    Icon = "groupforumrecent.png";
                }
            }
        }

        public string DisplayDateTime
        {
            get
            {
                return ActivityDate.ToString("dd/MM/yyyy");
            }
        }

        /// <summary>
        /// Replaces every "{0}" in MessageFormat with ActivityTitle, e.g. "Posted {0}" with "Essay"
        /// gives "Posted Essay"; using Replace in place of string.Format means other braces in the
        /// template cause no format error. With no title or no placeholder the template comes back
        /// unchanged, and any exception is logged and the template returned.
        /// </summary>
        public string DisplayTitle
        {
            get
            {
                try
                {

                    if (!string.IsNullOrEmpty(ActivityTitle) && !string.IsNullOrEmpty(MessageFormat) && MessageFormat.Contains("{0}"))
                    {
                        return MessageFormat.Replace("{0}", ActivityTitle);
                    }
                    else
                    {
                        return MessageFormat;
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.LogException(ex);

                    return MessageFormat;
                }
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                SetProperty(ref _icon, value);
            }
        }

        private string _RecentActivityTypeName;
        public string RecentActivityTypeName
        {
            get
            {
                return _RecentActivityTypeName;
            }
            set
            {
                SetProperty(ref _RecentActivityTypeName, value);
            }
        }
    }



}
