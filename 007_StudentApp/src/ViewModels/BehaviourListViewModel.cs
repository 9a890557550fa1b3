/*
 * Holds one bindable Text value whose setter uses BaseViewModel.SetProperty, so PropertyChanged
 * fires only on an actual change.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels
{
    public class BehaviourListViewModel : BaseViewModel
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
