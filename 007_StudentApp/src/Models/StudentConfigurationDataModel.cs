/*
 * Holds the student portal configuration. Each module switch is a string, not a bool, and nothing
 * here converts or validates those strings, so callers must interpret the text themselves. The
 * last property is a list of behaviour-event display headers.
 */
using System.Collections.Generic;

namespace StudentApp.Models
{
    public class StudentConfigurationDataModel
    {
        public string VLELessonPlanModuleEnabled { get; set; }
        public string VLEHomeworkModuleEnabled { get; set; }
        public string VLEQuizModuleEnabled { get; set; }
        public string VLEClassModuleEnabled { get; set; }
        public string VLETimetableModuleEnabled { get; set; }
        public string VLESpaceModuleEnabled { get; set; }
        public string VLEAttendanceModuleEnabled { get; set; }
        public string VLESubjectModuleEnabled { get; set; }
        public string VLEExamResultsEnabled { get; set; }
        public string VLEReportsEnabled { get; set; }
        public string VLEBehaviorEnabled { get; set; }
        public string VLEExamTimetablesEnabled { get; set; }
        public string VLEForumModuleEnabled { get; set; }
        public string VLECalendarEventsEnabled { get; set; }
        public string VLENewsEnabled { get; set; }
        public string VLEBookmarkModuleEnabled {get; set;}
        /// <summary>
        /// SettingsHelper keeps bool properties with similar names, but no conversion between them
        /// appears in either class.
        /// </summary>
        public string VLEExamTimetablesShowExamRooms { get; set; }
        public string VLEExamTimetablesShowSeatLocationInExamRooms { get; set; }
        public string VLEStudentPortalPageTitle { get; set; }
        public List<BehaviourEventHeaders> VLEBehaviourEventDisplayInformation { get; set; }

    }
}
