/*
 * One entry in a date picker strip. The constructor builds a day-of-month label, with an English
 * ordinal suffix where that applies, and a short weekday name in the localization culture. Setting
 * IsDateSelected raises change notifications for itself and for the colour and font-size
 * properties derived from it. As a result, the selected entry is drawn in blue at size 20 and the
 * others in grey at size 18.
 */
using StudentApp.ViewModels;
using System;
using System.Globalization;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StudentApp.Models
{
    public class DateTimeSelectorModel : BaseViewModel
    {
        public DateTimeSelectorModel(DateTime dateTime)
        {
            // The trailing space makes "d " a custom format instead of the standard short-date
            // pattern "d", so day 3 gives "3 " and Trim leaves "3".
            string day = dateTime.ToString("d ").Trim();
            CultureInfo ci = LocalizationResourceManager.Current.CurrentCulture;
            string dayWeek = dateTime.ToString("ddd", ci).Trim();
            // Suffixes are added only for English; other languages keep the bare number. The 11th,
            // 12th and 13th fall to the default branch, so 11 becomes "11th", while 21 becomes
            // "21st" and 22 becomes "22nd".
            if (ci.TwoLetterISOLanguageName == "en")
            {
                switch (dateTime.Day)
                {
                    case 1:
                    case 21:
                    case 31:
                        day = day + "st"; break;
                    case 2:
                    case 22:
                        day = day + "nd"; break;
                    case 3:
                    case 23:
                        day = day + "rd"; break;
                    default:
                        day = day + "th"; break;
                }
            }
            DispalyDate = day;
            DispalyDay = dayWeek;
            OnPropertyChanged(nameof(DispalyDate));
        }
        /// <summary>
        /// Not set by the constructor; the caller assigns it separately.
        /// </summary>
        public DateTime CurrentDateTime { get; set; }
        public string DispalyDate { get; set; }
        public string DispalyDay { get; set; }
        private bool _isDateSelected;
        public bool IsDateSelected
        {
            get
            {
                return _isDateSelected;
            }
            set
            {
                _isDateSelected = value;
                OnPropertyChanged(nameof(IsDateSelected));
                OnPropertyChanged(nameof(DateLabelColor));
                OnPropertyChanged(nameof(DateLabelFontSize));
            }
        }
        /// <summary>
        /// The selected entry is blue (#3C97CE) and the others are grey (#C3CBD4).
        /// </summary>
        public Color DateLabelColor
        {
            get
            {
                if (IsDateSelected)
                {
                    return (Color)ColorConverters.FromHex("#3C97CE");
                }
                return (Color)ColorConverters.FromHex("#C3CBD4");
            }
        }
        public int DateLabelFontSize
        {
            get
            {
                if (IsDateSelected)
                {
                    return 20;
                }
                return 18;
            }
        }
    }
}
