/*
 * A bindable view model with one Text string that raises change notification through SetProperty
 * when set.
 */
namespace StudentApp.ViewModels
{
    public class SubjectDetailViewModel : BaseViewModel
    {
        private string _Text;
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                SetProperty(ref _Text, value);
            }
        }
    }
}
