/*
 * Holds one subject-and-class row, plus a display helper for the teacher's name.
 */
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Helpers;

namespace StudentApp.Models
{
    public class SubjectDataModel{
        public int SubjectId { get; set; }
        public string SubjectName { get; set; }
        public int ClassId { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// Returns TeacherName, or the localized Common_TeacherNotAvailable text when TeacherName
        /// is null or empty. It is read-only and recomputed on each read.
        /// </summary>
        public string TeacherN
        {
            get
            {
                if (string.IsNullOrEmpty(TeacherName))
                    return LocalizationResourceManager.Current["Common_TeacherNotAvailable"];

                return TeacherName;
            }
        }
        public int TeacherId { get; set; }
        public string TeacherName { get; set; }
        public string SourceId { get; set; }
        public string AttendancePercentage { get; set; }
        public object SpaceId { get; set; }

    }
}
