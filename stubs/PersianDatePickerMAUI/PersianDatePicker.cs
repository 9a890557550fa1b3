// Stand-in for PersianDatePickerMAUI's PersianDatePicker (the package is not served here): the
// date is typed as year/month/day in the Persian calendar, checked and normalised by
// System.Globalization.PersianCalendar, and read back as PersianDate ("yyyy/MM/dd", "" until a
// valid date is entered).
using System.Globalization;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("https://codecell.ir/maui/controls/persianDatePicker", "PersianDatePickerMAUI.Controls")]

namespace PersianDatePickerMAUI.Controls
{
    public class PersianDatePicker : Entry
    {
        public static readonly BindableProperty PlaceHolderProperty =
            BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(PersianDatePicker), null,
                propertyChanged: (b, o, n) => ((PersianDatePicker)b).Placeholder = (string)n);

        public static readonly BindableProperty PersianDateProperty =
            BindableProperty.Create(nameof(PersianDate), typeof(string), typeof(PersianDatePicker), "");

        public PersianDatePicker()
        {
            TextChanged += (s, e) => PersianDate = Normalise(e.NewTextValue);
        }

        public string PlaceHolder
        {
            get => (string)GetValue(PlaceHolderProperty);
            set => SetValue(PlaceHolderProperty, value);
        }

        public string PersianDate
        {
            get => (string)GetValue(PersianDateProperty);
            set => SetValue(PersianDateProperty, value);
        }

        // "1403/2/5" gives "1403/02/05"; text that is not a date of the Persian calendar gives "".
        static string Normalise(string? text)
        {
            var parts = (text ?? "").Trim().Split('/', '-');
            if (parts.Length != 3 || !int.TryParse(parts[0], out int y) || !int.TryParse(parts[1], out int m) || !int.TryParse(parts[2], out int d))
            {
                return "";
            }
            var calendar = new PersianCalendar();
            try
            {
                DateTime date = calendar.ToDateTime(y, m, d, 0, 0, 0, 0);
                return calendar.GetYear(date).ToString("0000") + "/" + calendar.GetMonth(date).ToString("00") + "/" + calendar.GetDayOfMonth(date).ToString("00");
            }
            catch (ArgumentOutOfRangeException)
            {
                return "";
            }
        }
    }
}
