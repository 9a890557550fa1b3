/*
 * Behaviour records and the detail view model for one event. BehaviourDataModel carries the event
 * list, untyped chart lists and a total count. EventDetail chooses an icon whenever EventType is
 * set. BehaviourDetailViewModel is built from one EventDetail plus a list of header settings. It
 * copies the event's fields and looks up each field's Active flag by the header's display name. It
 * also substitutes localized "N/A" text for empty comments, and under Irish ("ga") culture it
 * rewrites "N/A" class and subject values on the passed EventDetail itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StudentApp.Models
{
    public class BehaviourDataModel
    {
        public List<EventDetail> StudentEvents { get; set; }
        public List<object> EventChart { get; set; }
        public List<object> EventTypeChart { get; set; }
        public int TotalRecordCount { get; set; }
    }

    public class EventDetail : ViewModels.BaseViewModel
    {
        public DateTime EventDate { get; set; }
        public DateTime Instant { get; set; }
        public string Owner { get; set; }
        public string EventName { get; set; }

        private string _EventType;

        /// <summary>
        /// Gives "&lt;event name&gt; | &lt;owner&gt;"; a null part just becomes empty text.
        /// </summary>
        public string DisplayEventTeacher
        {
            get
            {
                return EventName + " | " + Owner;
            }
        }
        /// <summary>
        /// Date and 24-hour time without a leading zero, separated by " | ".
        /// </summary>
        public string DisplayDateTime
        {
            get
            {
                return EventDate.ToString("dd/MM/yyyy")
                    + " | " + EventDate.ToString("H:mm");
            }
        }
        public string EventType
        {
            get
            {
                return _EventType;
            }
            set
            {
                // The value is stored first, then compared case-sensitively. "Positive" maps to
                // tick, "Negative" to cross and "Neutral" to neutral. Any other value leaves the
                // previous icon in place.
                SetProperty(ref _EventType, value);
                if (EventType == "Positive")
                {
                    tickIcon = "tick.png";
                }
                else if (EventType == "Negative")
                {
                    tickIcon = "cross.png";
                }
                else if (EventType == "Neutral")
                {
                    tickIcon = "neutral.png";
                }
            }
        }
        public string EventColour { get; set; }
        public int Adjustment { get; set; }
        public string Class { get; set; }
        public string Comments { get; set; }
        public string Subject { get; set; }
        public string SubjectColour { get; set; }
        public string OutcomeName { get; set; }
        public string OutcomeDescription { get; set; }
        public string ActionName { get; set; }
        public string ActionDescription { get; set; }
        /// <summary>
        /// Default icon, so an event whose type is never set, or is set to an unrecognised value
        /// first, shows a tick.
        /// </summary>
        private string _tickIcon = "tick.png";

        /// <summary>
        /// Goes through SetProperty so a bound image refreshes when the EventType setter changes
        /// it.
        /// </summary>
        public string tickIcon
        {
            get
            {
                return _tickIcon;
            }
            set
            {
                SetProperty(ref _tickIcon, value);
            }
        }
    }

    public class BehaviourDetailViewModel : ViewModels.BaseViewModel
    {
        /// <summary>
        /// Both arguments must be non-null: eventDetail is dereferenced and headers is queried with
        /// LINQ. Fields that are not found in headers end up with a null Active flag.
        /// </summary>
        public BehaviourDetailViewModel(EventDetail eventDetail, List<BehaviourEventHeaders> headers)
        {
            // This rewrite changes the caller's EventDetail object, so any later read of that same
            // instance sees "D/N" rather than "N/A".
            if (Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName == "ga")
            {
                if (!string.IsNullOrEmpty(eventDetail.Class) && eventDetail.Class == "N/A")
                {
                    eventDetail.Class = "D/N";
                }

                if (!string.IsNullOrEmpty(eventDetail.Subject) && eventDetail.Subject == "N/A")
                {
                    eventDetail.Subject = "D/N";
                }
            }
            Owner = eventDetail.Owner;
            // FirstOrDefault takes the first header whose DisplayName is exactly "Teacher" and
            // gives null when none matches. The same pattern is used for Subject, Class and
            // Comment.
            OwnerActive = headers.Where(x => x.DisplayName == "Teacher").Select(y => y.Active).FirstOrDefault();
            Subject = eventDetail.Subject;
            SubjectActive = headers.Where(x => x.DisplayName == "Subject").Select(y => y.Active).FirstOrDefault();
            Class = eventDetail.Class;
            ClassActive = headers.Where(x => x.DisplayName == "Class").Select(y => y.Active).FirstOrDefault();
            // Null or empty comments show the localized "Common_NA" text instead of a blank.
            if (!string.IsNullOrEmpty(eventDetail.Comments))
            {
                Comments = eventDetail.Comments;
            }
            else
            {
                Comments = Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager.Current["Common_NA"];
            }
            CommentActive = headers.Where(x => x.DisplayName == "Comment").Select(y => y.Active).FirstOrDefault();
            // Only the date part is kept, in dd/MM/yyyy form; the time of the event is dropped.
            EventDate = eventDetail.EventDate.ToString("dd/MM/yyyy");
        }

        private string _Owner;
        public string Owner
        {
            get
            {
                return _Owner;
            }
            set
            {
                SetProperty(ref _Owner, value);
            }
        }

        public string OwnerActive { get; set; }

        private string _Class;
        public string Class
        {
            get
            {
                return _Class;
            }
            set
            {
                SetProperty(ref _Class, value);
            }
        }

        public string ClassActive { get; set; }

        private string _Comments;
        public string Comments
        {
            get
            {
                return _Comments;
            }
            set
            {
                SetProperty(ref _Comments, value);
            }
        }

        public string CommentActive { get; set; }

        private string _Subject;
        public string Subject
        {
            get
            {
                return _Subject;
            }
            set
            {
                SetProperty(ref _Subject, value);
            }
        }

        public string SubjectActive { get; set; }

        private string _EventDate;
        public string EventDate
        {
            get
            {
                return _EventDate;
            }
            set
            {
                SetProperty(ref _EventDate, value);
            }
        }

        public string DateActive { get; set; }
    }

    /// <summary>
    /// One configurable detail field. The constructor above matches DisplayName against fixed
    /// English names and copies the Active string as-is.
    /// </summary>
    public class BehaviourEventHeaders
    {
        public string Active { get; set; }
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public int PositionFromTop { get; set; }
    }
}
