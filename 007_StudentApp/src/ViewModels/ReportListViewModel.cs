/*
 * Holds one bindable Text string, set through the base class's SetProperty. The constructor does
 * nothing.
 */
namespace StudentApp.ViewModels
{
    public class ReportListViewModel : BaseViewModel
    {
        private string _Text;

        public string Text
        {
            get { return _Text; }
            set { this.SetProperty(ref this._Text, value); }
        }


        #region Constructor
        public ReportListViewModel()
        {


        }

        #endregion
    }
}
