/*
 * Holds one bindable Description string, set through the base class's SetProperty. The constructor
 * does nothing.
 */
namespace StudentApp.ViewModels
{
    public class NewsDetailPageViewModel : BaseViewModel
    {
        private string _description;

        public string Description
        {
            get { return _description; }
            set { this.SetProperty(ref this._description, value); }
        }


        #region Constructor
        public NewsDetailPageViewModel()
        {


        }

        #endregion
    }
}
