/*
 * Copies one exam record into bindable strings for a detail page, all in the constructor. Result1
 * and Result2 fall back to the localized "not available" text when the record's value is null or
 * empty. The other fields are copied as given, null included.
 */
using StudentApp.Models;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels.ExamViewModel
{
    [Preserve(AllMembers = true)]
    public class ExamDetailPageViewModel : BaseViewModel
    {
        private string _SubjectName;
        public string SubjectName
        {
            get { return _SubjectName; }
            set { SetProperty(ref _SubjectName, value); }
        }

        private string _Board;
        public string Board
        {
            get { return _Board; }
            set { SetProperty(ref _Board, value); }
        }

        private string _ExamLevel;
        public string ExamLevel
        {
            get { return _ExamLevel; }
            set { SetProperty(ref _ExamLevel, value); }
        }

        private string _Result1;
        public string Result1
        {
            get { return _Result1; }
            set { SetProperty(ref _Result1, value); }
        }

        private string _Result2;
        public string Result2
        {
            get { return _Result2; }
            set { SetProperty(ref _Result2, value); }
        }

        private string _Marks;
        public string Marks
        {
            get { return _Marks; }
            set { SetProperty(ref _Marks, value); }
        }

        public ExamDetailPageViewModel(ExamDataModel item)
        {
            // Looked up once and shared by both result fallbacks. The text comes from the culture
            // current at construction, so a later language switch does not change the values
            // already assigned.
            var NA = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NA"];
            SubjectName = item.Exam;
            Board = item.Board;
            ExamLevel = item.ExamLevel;
            // Example: Result1 of "" displays the NA text, while Result1 of "A" displays "A".
            // Result2 follows the same rule independently.
            if (!string.IsNullOrEmpty(item.Result1))
            {
                Result1 = item.Result1;
            }
            else
            {
                Result1 = NA;
            }
            if (!string.IsNullOrEmpty(item.Result2))
            {
                Result2 = item.Result2;
            }
            else
            {
                Result2 = NA;
            }
            Marks = item.MarkGrade;
        }
    }
}
