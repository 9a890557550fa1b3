using System;
using System.Globalization;
using StudentApp.ViewModels;
using Xamarin.Forms;

namespace StudentApp.Converters
{
    /// <summary>
    /// Turns an account row's selected flag into its frame colour, the same colours the row's
    /// view model uses.
    /// </summary>
    public class FrameColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isSelected && isSelected ? SwitchAccountListViewModel.ColorSelected : SwitchAccountListViewModel.ColorUnselected;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Color color && color == SwitchAccountListViewModel.ColorSelected;
        }
    }
}
