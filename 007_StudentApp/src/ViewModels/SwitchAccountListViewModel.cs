/*
 * Represents one entry in an account-switching list, carrying the account's Id, name, email,
 * password, school name and display state. Setting IsSelected restyles the row, swapping its
 * background colour, text colour, tick icon and delete icon between a selected set and an
 * unselected set. The instance constructor starts each row in the unselected look, and the static
 * constructor sets the two background colours shared by all rows.
 */
using Xamarin.Forms;

namespace StudentApp.ViewModels
{
    public partial class SwitchAccountListViewModel : BaseViewModel
    {
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }
        public string FullName
        {
            get
            {
                return _FullName;
            }
            set
            {
                SetProperty(ref _FullName, value);
            }
        }
        public string EmailAddress
        {
            get
            {
                return _EmailAddress;
            }
            set
            {
                SetProperty(ref _EmailAddress, value);
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }
        public Color MyColor
        {
            get
            {
                return _myColor;
            }
            set
            {
                SetProperty(ref _myColor, value);
            }
        }
        
        /// <summary>
        /// The restyle runs on every set, even when the value is unchanged. It goes through the
        /// property setters, so each visual change raises its own notification. The selected state
        /// pairs the red background with white text.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
                if(IsSelected)
                {
                    MyColor = ColorSelected;
                    textColor = "#FFFFFF";
                    tickIcon = "AccountListing_selected.png";
                    deleteIcon = "delete_white.png";
                }
                else
                {
                    MyColor = ColorUnselected;
                    textColor = "#2A2A2A";
                    tickIcon = "AccountListing_unselected.png";
                    deleteIcon = "delete_grey.png";
                }
            }
        }
        public int current_value
        {
            get
            {
                return _current_value;
            }
            set
            {
                SetProperty(ref _current_value, value);
            }
        }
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
        public string deleteIcon
        {
            get
            {
                return _deleteIcon;
            }
            set
            {
                SetProperty(ref _deleteIcon, value);
            }
        }
        public string textColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                SetProperty(ref _textColor, value);
            }
        }
        int _id;
        string _FullName;
        string _EmailAddress;
        string _password;
        bool _isSelected;
        int _current_value;
        string _tickIcon, _deleteIcon, _textColor, _schoolName;
        /// <summary>
        /// Writes the backing fields directly, so no change notifications fire. The values match
        /// the unselected branch of IsSelected, so a new row looks unselected before IsSelected is
        /// ever set.
        /// </summary>
        public SwitchAccountListViewModel()
        {
            _myColor = ColorUnselected;
            _tickIcon = "AccountListing_unselected.png";
            _deleteIcon = "delete_grey.png";
            _textColor = "#2A2A2A";
        }
        /// <summary>
        /// Runs once, before the type is first used. ColorUnselected and ColorSelected are shared
        /// by every row, so changing them here changes the background for all rows.
        /// </summary>
        static SwitchAccountListViewModel()
        {
            ColorUnselected = Color.White;
            ColorSelected = Color.Red;
        }
        public string SchoolName
        {
            get
            {
                return _schoolName;
            }
            set
            {
                SetProperty(ref _schoolName, value);
            }
        }
    }
}
