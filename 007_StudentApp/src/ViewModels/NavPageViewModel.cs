/*
 * Exposes two string badge counters for the navigation page. Each setter stores the value through
 * SetProperty and then raises PropertyChanged again by name.
 */
namespace StudentApp.ViewModels
{
    public class NavPageViewModel : BaseViewModel
    {
        private string _badgeCount;
        private string _homeworkBadgeCount;

        public string BadgeCount
        {
            get => _badgeCount;
            set
            {
                SetProperty(ref _badgeCount, value);
                OnPropertyChanged("BadgeCount");
            }
        }
        public string HomeworkBadgeCount
        {
            get => _homeworkBadgeCount;
            set
            {
                SetProperty(ref _homeworkBadgeCount, value);
                OnPropertyChanged("HomeworkBadgeCount");
            }
        }
    }
}
