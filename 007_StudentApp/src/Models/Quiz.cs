/*
 * Models quizzes in two shapes: QuizDetailModel holds one quiz with its Questions, resources and
 * time limit for taking it, and QuizList backs one row of the quiz list and turns raw counts and
 * limits into display strings and icons. Each Question carries its choices and answers, reports
 * its kind from QuizQuestionType, and HTML-decodes its title, description and answer summary on
 * every read. QuestionChoice supplies radio or checkbox images from its IsSelected flag. In
 * QuizList a RetakeCount of -1 and a negative TimeLimitation have their own display cases.
 */
using System;
using System.Collections.Generic;
using StudentApp.ViewModels;
using StudentApp.Resources;
using StudentApp.DataAccess;
using StudentApp.SupportingFiles;
using static StudentApp.SupportingFiles.Common;
using Xamarin.CommunityToolkit.Helpers;
using StudentApp.Views.Homework;

namespace StudentApp.Models
{
	#region Quiz Detail

	public class QuizDetailModel
	{
		public int QuizID { get; set; }
		public string QuizTitle { get; set; }
		public string QuizDecription { get; set; }

		public string QuizDecriptionDisplay
		{
			get
			{
				return StudentApp.SupportingFiles.Common.HandleSpecialCharacters(QuizDecription);
			}
		}

		public int RetakeCount { get; set; }
		public bool IsShared { get; set; }
		public bool ShowEachQuestionSeparately { get; set; }
		public int TimeLimitation { get; set; }
		/// <summary>
		/// Converts the minute limit to seconds, e.g. 15 gives 900; a negative limit stays
		/// negative.
		/// </summary>
		public int TimeLimitationSeconds

		{
			get
			{
				return TimeLimitation*60;
			}
		}
		public bool ShowAnswersAfterQuizCompleted { get; set; }
		public List<Question> Questions { get; set; }
		public int AttemptNumber { get; set; }
		public int TimeTakenInSeconds { get; set; }
		public int CreatedBy { get; set; }
		public string Subject { get; set; }

		/// <summary>
		/// Reads Questions.Count, so Questions must be set before this is read.
		/// </summary>
		public int TotalQuestions
		{
			get
			{
				return Questions.Count;
			}
		}
		/// <summary>
		/// True while attempts remain, e.g. RetakeCount 3 and AttemptNumber 1 leave 2 and give
		/// true; equal counts give false.
		/// </summary>
		public bool IsPlay
		{
			get
			{
				if (RetakeCount - AttemptNumber > 0)
				{
					return true;
				}
				return false;
			}
		}
		public List<QuizResource> Resources { get; set; }
		public List<QuizResourceLink> ResourceLinks { get; set; }
		public DateTime QuizStartTime { get; set; }
	}

	/// <summary>
	/// QuizQuestionID ties a link to one question; the same type fills both the quiz-level
	/// ResourceLinks and each Question's QuestionResourceLinks.
	/// </summary>
	public class QuizResourceLink
	{
		public int QuizID { get; set; }

		public int QuizQuestionID { get; set; }

		public object ResourceID { get; set; }

		public string ResourceURL { get; set; }
		public object ResourceFileName { get; set; }
	}

	public class QuizResource
	{
		public int QuizID { get; set; }

		public int QuizQuestionID { get; set; }

		public string ResourceID { get; set; }


		public object ResourceURL { get; set; }
		public string ResourceFileName { get; set; }

		public string Icon

		{
			get
			{
				return FileUploadModel.GetFileTypeIcon(ResourceFileName);
			}
		}
	}

	public class QuizQuestionAnswerUpdated
	{
		public int StudentID { get; set; }
		public string Answer { get; set; }
		public int TimeTakenInSeconds { get; set; }
		public int QuizQuestionID { get; set; }
		public int QuizQuestionChoiceID { get; set; }
	}


	public class QuestionChoice 
	{
		public int QuizQuestionID { get; set; }
		public int QuizQuestionChoiceID { get; set; }
		public string ChoiceDescription { get; set; }
		public string ChoiceDescriptionDisplay
		{
			get
			{
				return StudentApp.SupportingFiles.Common.HandleSpecialCharacters(ChoiceDescription);
			}
		}
		public bool isCorrectAnswer { get; set; }
		public int Score { get; set; }
		public int SortOrder { get; set; }
		public bool IsSelected { get; set; }

		/// <summary>
		/// Holds the colour name White until set.
		/// </summary>
		public string PreviewColor { get; set; } = "White";
		/// <summary>
		/// Picked from IsSelected alone; CheckBoxIcon does the same with checkbox images.
		/// </summary>
		public string RadioIcon
		{
			get
			{
				if (IsSelected)
				{
					return "ic_quiz_radio_checked.png";
				}
				else
				{
					return "ic_quiz_radio_unchecked.png";
				}
			}
			
		}
		
		public string CheckBoxIcon
		{
			get
			{
				if (IsSelected)
				{
					return "ic_quiz_checkbox_checked.png";
				}
				else
				{
					return "ic_quiz_checkbox_unchecked.png";
				}
			}
			
		}
	}

	/// <summary>
	/// One recorded answer, carrying AttemptNumber and Instant, which QuizQuestionAnswerUpdated
	/// lacks.
	/// </summary>
	public class QuizQuestionAnswer
	{
		public int StudentID { get; set; }
		public string Answer { get; set; }
		public int AttemptNumber { get; set; }
		public int TimeTakenInSeconds { get; set; }
		public int QuizQuestionID { get; set; }
		public int QuizQuestionChoiceID { get; set; }
		public DateTime Instant { get; set; }
	}

	public class Question : BaseViewModel
	{
		public int QuizQuestionID { get; set; }
		public int QuizQuestionType { get; set; }
		/// <summary>
		/// Raw title as received; QuestionTitle's setter writes here and its getter returns the
		/// HTML-decoded form, e.g. "A &amp;amp; B" reads back as "A &amp; B".
		/// </summary>
		public string _questionTitle { get; set; }

		public string QuestionTitle
		{
			get
			{
				var title = DecodeString(_questionTitle);
				return title;
			}
			set
	        {
				_questionTitle = value;
	        }
		}
		private string _questionDescription;
		public string QuestionDescription
		{
			get
			{
				var description = DecodeString(_questionDescription);
				return description;
			}
			set
	        {
				_questionDescription = value;
			}
		}

		public string QuestionDescriptionDisplay
		{
			get
			{
				return StudentApp.SupportingFiles.Common.HandleSpecialCharacters(QuestionDescription);
			}
		}
		public int SortOrder { get; set; }
		/// <summary>
		/// Stored undecoded like the title; AnswerSummary decodes on each read.
		/// </summary>
		string _answerSummary { get; set; }

		public string AnswerSummary
		{
			get
			{
				return DecodeString(_answerSummary);

			}
			set
	        {
				_answerSummary = value;
	        }
		}
		public bool IsCaseSensitive { get; set; }
		public List<QuestionChoice> QuestionChoices { get; set; }
		public List<QuizQuestionAnswer> QuizQuestionAnswer { get; set; }
		public List<QuizQuestionAnswerUpdated> QuizQuestionAnswerUpdated { get; set; }
		public bool IsAnswerText { get; set; }
		public string QuestionNumber { get; set; }
		public List<QuizResource> QuestionResources { get; set; }
		public List<QuizResourceLink> QuestionResourceLinks { get; set; }

		/// <summary>
		/// QuizQuestionType codes: 1 multiple choice, 2 fill in the blanks, 3 multiple answer, 4
		/// single answer; any other value leaves all four flags false.
		/// </summary>
		public bool IsMultipleChoice
		{
			get
			{
				if (QuizQuestionType == 1)
				{
					return true;
				}
				return false;
			}
		}

		public bool IsFillInTheBlanks
		{
			get
			{
				if (QuizQuestionType == 2)
				{
					return true;
				}
				return false;
			}
		}
		public bool IsMultipleAnswer
		{
			get
			{
				if (QuizQuestionType == 3)
				{
					return true;
				}
				return false;
			}
		}
		public bool IsSingleAnswer
		{
			get
			{
				if (QuizQuestionType == 4)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// HtmlDecode writes the decoded text into the StringWriter, which is then read back as one
		/// string.
		/// </summary>
		private string DecodeString(string value)
		{
			var sw = new System.IO.StringWriter();
			System.Web.HttpUtility.HtmlDecode(value, sw);
			string decoded = sw.ToString();
			return decoded;
		}

	}


	#endregion

	#region Quiz List

	public class QuizList
	{
		public int QuizID { get; set; }
		public string QuizTitle { get; set; }
		public string QuizTitleDisplay
		{
			get
			{
				return StudentApp.SupportingFiles.Common.HandleSpecialCharacters(QuizTitle);
			}
		}
		public string Class { get; set; }
		public string Subject { get; set; }
		public string Teacher { get; set; }
		public DateTime CreatedDate { get; set; }
		public DateTime DueDate { get; set; }
		public double Score { get; set; }
		/// <summary>
		/// Format "0" rounds to a whole number, e.g. 7.6 gives "8", while ScoreToShow keeps two
		/// decimals, giving "7.60".
		/// </summary>
		public string DisplayScore
		{
			get
			{
				return Score.ToString("0");
			}
		}
		public string DayOfWeek { get; set; }
		public bool IsOverDue { get; set; }
		public int AttemptNumber { get; set; }
		public int RetakeCount { get; set; }
		public int TimeLimitation { get; set; }
		public bool IsHidden { get; set; }
		/// <summary>
		/// A negative TimeLimitation shows the untimed text; any other value, 0 included, fills the
		/// minutes into DisplayTimeLimitText.
		/// </summary>
		public string DisplayTimeLimit
		{
			get
			{

				if (TimeLimitation < 0)
				{
					return String.Format(AppResources.DisplayUntimedText);
				}
				else
				{
					return String.Format(AppResources.DisplayTimeLimitText, TimeLimitation);
				}
			}
		}
		/// <summary>
		/// Same split as DisplayTimeLimit, but a negative limit shows Common_NA.
		/// </summary>
		public string FrontDisplayTimeLimit
	    {
	        get
	        {
				if(TimeLimitation < 0)
	            {
					return LocalizationResourceManager.Current["Common_NA"];
	            }
	            else
	            {
					return String.Format(AppResources.FrontDisplayTimeLimitText, TimeLimitation);
				}
	        }
	    }
		public bool ShowAnswersAfterQuizCompleted { get; set; }

		/// <summary>
		/// True for a limit of 0 or more, the same cases in which DisplayTimeLimitation shows
		/// minutes.
		/// </summary>
		public bool ShowTimeLimit
		{
			get
			{
				if (!String.IsNullOrEmpty(TimeLimitation.ToString()) && TimeLimitation > -1)
				{
					return true;
				}
				return false;
			}
		}

		public string DateTimeDay
	    {
	        get
	        {
				return DueDate.Date.ToString("dd/MM/yyyy");
			}
	    }
		public string ScoreToShow {
			get
			{
				return Score.ToString("F2");
			}
	    }

	    /// <summary>
	    /// RetakeCount -1 shows only the attempt count, e.g. "2"; otherwise e.g. "2 of 3", with
	    /// "of" not localized.
	    /// </summary>
	    public string Attempt
	    {
	        get
	        {
				if (RetakeCount == -1)
				{
					return $"{AttemptNumber}";
				}
				else
				{
					return $"{AttemptNumber} of {RetakeCount}";
				}
			}
	    }

		public string DisplayTeacher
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
		
		public string DisplaySubject
	    {
	        get
	        {
				if(!String.IsNullOrEmpty(Subject))
	            {
					return Subject;
	            }
	            else
	            {
					return LocalizationResourceManager.Current["Common_NA"];
				}
	        }
	    }

		/// <summary>
		/// E.g. 30 gives "30 Min"; negative limits give Common_NA.
		/// </summary>
		public string DisplayTimeLimitation
	    {
	        get
	        {
				if (!String.IsNullOrEmpty(TimeLimitation.ToString()) && TimeLimitation > -1)
				{
					return TimeLimitation.ToString() + " Min";
				}
				else
				{
					return LocalizationResourceManager.Current["Common_NA"];
				}
			}
	    }
		/// <summary>
		/// RetakeCount -1 or any attempts left show the play image; with none left the eye image
		/// shows only if answers may be seen after completion, otherwise no image.
		/// </summary>
		public string PlayOrViewIcon
		{
			get
			{
				if (RetakeCount == -1 || RetakeCount - AttemptNumber > 0)
				{
					return "play.png";
				}
				else
				{
					if (ShowAnswersAfterQuizCompleted)
					{
						return "eye.png";
					}
					else
					{
						return "";
					}
				}
			}
		}
		
	}
	#endregion
}
