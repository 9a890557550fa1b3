/*
 * Holds three bindable text values, Text, Text1 and Text2, with no logic of its own. Each setter
 * goes through BaseViewModel.SetProperty, so PropertyChanged fires only when the assigned string
 * differs from the stored one.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StudentApp.ViewModels
{
    public class AttendanceViewModel : BaseViewModel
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
        private string _Text1;
        public string Text1
        {
            get
            {
                return _Text1;
            }
            set
            {
                SetProperty(ref _Text1, value);
            }
        }
        private string _Text2;
        public string Text2
        {
            get
            {
                return _Text2;
            }
            set
            {
                SetProperty(ref _Text2, value);
            }
        }
    }
}
