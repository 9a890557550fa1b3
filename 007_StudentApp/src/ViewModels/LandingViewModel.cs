/*
 * Holds one bindable Text string whose setter stores through the base class's SetProperty; the
 * constructor does nothing.
 */
namespace StudentApp.ViewModels
{
    public class LandingViewModel : BaseViewModel
    {
        private string _Text;

        public string Text
        {
            get { return _Text; }
            set { this.SetProperty(ref this._Text, value); }
        }


        #region Constructor
        public LandingViewModel()
        {


        }

        #endregion
    }
}
