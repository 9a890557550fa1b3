/*
 * Implements INotifyPropertyChanged for the view models; OnPropertyChanged defaults to the calling
 * member's name through CallerMemberName.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace StudentApp.ViewModels
{
    public class BaseViewModel: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
