/*
 * Shapes homework records for display. HomeworkListD backs one list row that stands for either a
 * homework or, when QuizList is set, a quiz, and its computed properties build status images,
 * message prompts and "x | y" captions from whichever source applies. HomeworkDescriptionData
 * holds one homework's full detail with its resources, exercises and submission files, and turns
 * stored submission-type and status codes into localized text. The resource classes recompute Icon
 * from the file name through FileUploadModel.GetFileTypeIcon on each read. Missing text values
 * show as the localized Common_NA string instead of blank.
 */
using StudentApp.DataAccess;
using StudentApp.ViewModels;
using System;
using System.Collections.Generic;
using StudentApp.Views;
using StudentApp.Views.Homework;
using StudentApp.Helpers;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Models
{
	/// <summary>
	/// One submitted piece of work for a homework; HomeworkListD.DueDateAndTime reads
	/// SubmissionDate from it for submitted or marked rows.
	/// </summary>
	public class Submission
	{
		public int HomeworkID { get; set; }
		public string SubmissionFileName { get; set; }
		public DateTime SubmissionDate { get; set; }
		public bool ValidSubmission { get; set; }
		public int MaximumScore { get; set; }
		public string SubmissionData { get; set; }
	}

	public class HomeworkListD
	{
	    public int ID { get; set; }
	    public string Title { get; set; }
	    public object Description { get; set; }
	    public decimal Score { get; set; }
	    public string TeacherComment { get; set; }
	    public string MarkedBy { get; set; }
	    public string Status { get; set; }
	    public string Class { get; set; }
	    public string Subject { get; set; }
	    public string Teacher { get; set; }
	    public DateTime DueDate { get; set; }
	    public string DayOfWeek { get; set; }
	    public DateTime AvailableFrom { get; set; }
	    public string StudentComment { get; set; }
	    public Submission Submission { get; set; }
	    public object Resources { get; set; }
		public bool IsHidden { get; set; }

		public int UnreadMessageCount { get; set; }
		public bool IsMessagingEnabled { get; set; }
		/// <summary>
		/// When not null the row stands for a quiz, and the computed properties below read the quiz
		/// in place of the homework fields.
		/// </summary>
		public QuizList QuizList { get; set; }
		/// <summary>
		/// Quiz rows show no prompt. Otherwise an unread count above zero fills the HW_NewMessage
		/// template, e.g. 3 unread puts 3 in its {0}, and zero falls back to HW_SendMessage filled
		/// with Teacher.
		/// </summary>
		public string MessageCountText
		{
			get
			{
				if (QuizList!= null)
				{
					return "";
				}
				else if (UnreadMessageCount > 0)
				{
					return  string.Format(LocalizationResourceManager.Current["HW_NewMessage"], UnreadMessageCount);
				}
				else
				{
					return string.Format(LocalizationResourceManager.Current["HW_SendMessage"], Teacher);
				}
			}
		}

		/// <summary>
		/// Inverse of IsHidden, for bindings that need the positive flag.
		/// </summary>
		public bool IsNotHidden
		{
			get
			{
				return !IsHidden;
			}
		}

		/// <summary>
		/// Quiz rows: any recorded attempt gives the green tick, else the local time past
		/// QuizList.DueDate gives the late image and otherwise the not-due one. Homework rows map
		/// the exact upper-case Status codes, so an unknown code or one in other case gives an
		/// empty name.
		/// </summary>
		public string StatusImageName
	    {
	        get
	        {
				if (QuizList!= null)
				{
					if (QuizList.AttemptNumber > 0)
					{
						return "GreenTick.png";
					}
					else
					{
						if (DateTime.Now > QuizList.DueDate)
						{
							return "Late.png";
						}
						else
						{
							return "notdue.png";
						}
					}
				}
				else
				{
					if (Status == "SUBMITTED")
					{
						return "tickblack.png";

					}
					else if (Status == "MARKED")
					{
						return "GreenTick.png";
					}
					else if (Status == "LATE")
					{
						return "Late.png";
					}

					else if (Status == "NOTDUE")
					{
						return "notdue.png";
					}
					else if (Status == "FAILED")
					{
						return "failed.png";
					}
				}
				
				return "";
			}
	    }

		/// <summary>
		/// For quizzes a class of "-" counts as empty and becomes Common_NA, e.g. "-" with subject
		/// "Maths" gives Common_NA + " | Maths"; DisplaySubject already substitutes Common_NA for
		/// an empty subject.
		/// </summary>
		public string ClassAndSubject
		{
			get
			{
				if (QuizList != null)
				{
					var dummyClass = QuizList.Class == "-" ? "" : QuizList.Class;

					var rClass = (String.IsNullOrEmpty(dummyClass)) ? LocalizationResourceManager.Current["Common_NA"] : dummyClass;
					var rSubject = (String.IsNullOrEmpty(QuizList.DisplaySubject)) ? LocalizationResourceManager.Current["Common_NA"] : QuizList.DisplaySubject;
					return rClass + " | " + rSubject;
				}
				else
				{
					var rClass = (String.IsNullOrEmpty(Class)) ? LocalizationResourceManager.Current["Common_NA"] : Class;
					var rSubject = (String.IsNullOrEmpty(Subject)) ? LocalizationResourceManager.Current["Common_NA"] : Subject;
					return rClass + " | " + rSubject;
				}
			}
		}

		/// <summary>
		/// The quiz test runs first, so an attempted quiz shows a score whatever MarkedBy holds;
		/// otherwise MarkedBy must hold a name other than the literal "N/A".
		/// </summary>
		public bool ShowScorOrNot
		{
			get
			{
				if (QuizList != null && QuizList.AttemptNumber > 0)
				{
					return true;
				}
				if (!String.IsNullOrEmpty(MarkedBy) && MarkedBy != "N/A")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Quizzes show their due date; MARKED or SUBMITTED homework shows
		/// Submission.SubmissionDate, so Submission must be set for those statuses; others show
		/// DueDate. DateTime.MinValue, the default for an unset date, shows as Common_NA.
		/// </summary>
		public string DueDateAndTime
		{
			get
			{
				if (QuizList != null)
				{
					var rTeacher = (String.IsNullOrEmpty(QuizList.Teacher)) ? LocalizationResourceManager.Current["Common_NA"] : QuizList.Teacher;
					// In the dd/MM/yyyy pattern "/" is the current culture's date separator, so
					// output can differ by device culture.
					return QuizList.DueDate.ToString("dd/MM/yyyy") + " | " + rTeacher;

				}
				else
				{
					if (Status == "MARKED" || Status == "SUBMITTED")
					{
						var rSubmissionDate = "";
						if(Submission.SubmissionDate == DateTime.MinValue || String.IsNullOrEmpty(Submission.SubmissionDate.ToString("dd/MM/yyyy")))
						{
							rSubmissionDate = LocalizationResourceManager.Current["Common_NA"];
						}
                        else
						{
							rSubmissionDate = Submission.SubmissionDate.ToString("dd/MM/yyyy");
						}
						var rTeacher = (String.IsNullOrEmpty(Teacher)) ? LocalizationResourceManager.Current["Common_NA"] : Teacher;
						return rSubmissionDate+ " | " + rTeacher;
					}
					else
					{
						var rDueDate = "";
						if (DueDate == DateTime.MinValue || String.IsNullOrEmpty(DueDate.ToString("dd/MM/yyyy")))
						{
							rDueDate = LocalizationResourceManager.Current["Common_NA"];
						}
						else
						{
							rDueDate = DueDate.ToString("dd/MM/yyyy");
						}
						var rTeacher = (String.IsNullOrEmpty(Teacher)) ? LocalizationResourceManager.Current["Common_NA"] : Teacher;
						return rDueDate + " | " + rTeacher;
					}
				}
			}
		}

	}

	/// <summary>
	/// Full detail for one homework; Status, Class, Subject, Teacher and DayOfWeek are typed as
	/// object, and only Status is read here, through ToString.
	/// </summary>
	public class HomeworkDescriptionData
	{
		public int ID { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public decimal Score { get; set; }
		public string TeacherComment { get; set; }
		public string MarkedBy { get; set; }
		public object Status { get; set; }
		public object Class { get; set; }
		public object Subject { get; set; }
		public object Teacher { get; set; }
		public DateTime DueDate { get; set; }
		public object DayOfWeek { get; set; }
		public DateTime AvailableFrom { get; set; }
		public string StudentComment { get; set; }
		public Submission Submission { get; set; }
		public List<Resource> Resources { get; set; }
		public List<string> ResourceLinks { get; set; }
		public List<HomeworkExercsy> HomeworkExercsies { get; set; }
		public List<HomeworkExerciseResource> HomeworkExerciseResources { get; set; }
		public List<HomeworkExerciseResourceLink> HomeworkExerciseResourceLinks { get; set; }
		public List<HomeworkExerciseStudent> HomeworkExerciseStudents { get; set; }
		public List<SubmissionResource> SubmissionResources { get; set; }
		public string SubmissionTypeName { get; set; }
		public bool IsHidden { get; set; }

		/// <summary>
		/// Matches the exact English labels case-sensitively; any other value, null included, gives
		/// an empty string.
		/// </summary>
		public string SubmissionTypeNameLocalized
		{
			get
			{
				switch(this.SubmissionTypeName)
				{
					case "Submit a file online":
                        return LocalizationResourceManager.Current["HW_SubmitFileOnline"];
					case "No file required":
                        return LocalizationResourceManager.Current["HW_NoFileRequired"];
					case "Offline submission":
                        return LocalizationResourceManager.Current["HW_OfflineSubmission"];
					case "No Submission Required":
                        return LocalizationResourceManager.Current["HW_NoSubmissionRequired"];
				}
				return "";
			}
		}

		/// <summary>
		/// Uses the same status codes as HomeworkListD, with HW_Status_NotAvailable for any other
		/// code; Status must not be null because ToString is called on it.
		/// </summary>
		public string StatusLocalized
		{
			get
			{
				switch(this.Status.ToString())
				{
					case "SUBMITTED":
                        return LocalizationResourceManager.Current["HW_Status_Submitted"];
					case "FAILED":
                        return LocalizationResourceManager.Current["HW_Status_Failed"];
					case "NOTDUE":
                        return LocalizationResourceManager.Current["HW_Status_NotDue"];
					case "LATE":
                        return LocalizationResourceManager.Current["HW_Status_Late"];
					case "MARKED":
                        return LocalizationResourceManager.Current["HW_Status_Marked"];
					default:
                        return LocalizationResourceManager.Current["HW_Status_NotAvailable"];
				}
			}
		}
	}
	/// <summary>
	/// File a student uploaded for a submission, linked by HomeworkSubmissionID.
	/// </summary>
	public class SubmissionResource
	{
		public int HomeworkSubmissionResourceID { get; set; }
		public int HomeworkSubmissionID { get; set; }
		public string SubmissionFileName { get; set; }
		public string SubmissionData { get; set; }
		public object FileData { get; set; }

		public string Icon
		{
			get
			{
				return FileUploadModel.GetFileTypeIcon(SubmissionFileName);
			}
		}
	}
	/// <summary>
	/// File attached to a homework; Icon follows ResourceFileName.
	/// </summary>
	public class Resource
	{
		public int HomeworkID { get; set; }
		public int HomeworkResourceID { get; set; }
		public string ResourceFileName { get; set; }
		public string Icon

		{
			get
			{
				return FileUploadModel.GetFileTypeIcon(ResourceFileName);
			}
		}
	}
	/// <summary>
	/// One exercise within a homework; HomeworkExerciseID ties it to the exercise resources, links
	/// and student rows below.
	/// </summary>
	public class HomeworkExercsy
	{
		public int HomeworkExerciseID { get; set; }
		public int HomeworkID { get; set; }
		public string HomeworkExerciseTitle { get; set; }
		public string HomeworkExerciseDescription { get; set; }
	}
	public class HomeworkExerciseResource
	{

		public int HomeworkExerciseID { get; set; }
		public int HomeworkExerciseResourceID { get; set; }
		public string ResourceFileName { get; set; }
		public string ResourceFileData { get; set; }
		public string ResourceTitle { get; set; }
		public string Icon

		{
			get
			{
				return FileUploadModel.GetFileTypeIcon(ResourceFileName);
			}
		}
	}
	public class HomeworkExerciseResourceLink
	{
		public int HomeworkExerciseID { get; set; }
		public int HomeworkExerciseResourceLinkID { get; set; }
		public string ResourceURL { get; set; }
		public string LinkTitle { get; set; }
	}


	/// <summary>
	/// Pairs an exercise with a student by their IDs.
	/// </summary>
	public class HomeworkExerciseStudent
	{
		public int HomeworkExerciseID { get; set; }
		public int StudentID { get; set; }
	}
}
