/*
 * Data shapes for lesson plans: LessonDetailDataModel carries a plan with its Contents,
 * LessonListDataModel backs one list row and formats its date, class, subject and teacher for
 * display, and MonthList and MonthWeekList are lists that also carry a Heading, suited to grouped
 * calendar views.
 */
using StudentApp.DataAccess;
using StudentApp.SupportingFiles;
using StudentApp.ViewModels;
using StudentApp.Views.Homework;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Models
{
	#region Lesson Detail

	public class LessonDetailDataModel
	{
		public int LessonPlanID { get; set; }
		public string LessonPlanTitle { get; set; }
		public string LessonPlanText { get; set; }
		public bool IsShared { get; set; }
		public int CreatedBy { get; set; }
		public int ContentCount { get; set; }
		public int ViewCount { get; set; }
		public List<Content> Contents { get; set; }
	}

	public class Content
	{
		public int LessonPlanContentID { get; set; }
		public string LessonPlanContentTitle { get; set; }
		public string LessonPlanContentText { get; set; }
		public string ResourceFileName { get; set; }
		public string ResourceFileData { get; set; }
		public string ReferenceURL { get; set; }
		public int SortOrder { get; set; }
		public int PrerequsiteLessonPlanContentID { get; set; }
		public int ParentLessonPlanContentID { get; set; }
		public bool IsViewed { get; set; }
		public List<object> ChildContents { get; set; }
		public object RefernceNumber { get; set; }
	}
	#endregion
	#region Lesson List
	public class LessonListDataModel
	{
		public int LessonPlanID { get; set; }
		public string LessonPlanTitle { get; set; }
		public string Class { get; set; }
		public string Subject { get; set; }
		public string Teacher { get; set; }
		public DateTime DueDate { get; set; }
		public int ContentCount { get; set; }
		public int ViewCount { get; set; }
		public string DayOfWeek { get; set; }

		public string DisplayDateTime
		{
			get
			{
				return DueDate.ToString("dd/MM/yyyy");
			}
		}

		/// <summary>
		/// Joins Class and Subject as they stand, with no Common_NA substitution, so a null part
		/// shows as empty text.
		/// </summary>
		public string DisplayTitleClass
		{
			get
			{
				return Class + " | " + Subject;
			}
		}
		/// <summary>
		/// Shows only Teacher, or Common_NA when Teacher is null or empty.
		/// </summary>
		public string DisplayTeacherSubject
		{
			get
			{
				if (!String.IsNullOrEmpty(Teacher))
				{
					return Teacher;
				}
				else
				{
					return LocalizationResourceManager.Current["Common_NA"];
				}
			}
		}

		/// <summary>
		/// Progress and ProgressPercent are plain values set from outside; neither is derived from
		/// ContentCount or ViewCount in this class.
		/// </summary>
		public int Progress { get; set; }
		public string ProgressPercent { get; set; }
	}
	#endregion

	#region Lesson Plan Calender

	public class MonthList : List<AcademicYearTable>
	{
		public string Heading { get; set; }

	}
	public class MonthWeekList : List<WeekRecord>
	{
		public string Heading { get; set; }

	}
	#endregion
}
