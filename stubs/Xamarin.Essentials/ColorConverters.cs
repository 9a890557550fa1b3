// Stand-in for Xamarin.Essentials.ColorConverters: reads a hex colour string.
using System.Drawing;
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class ColorConverters
    {
        // Takes "#RGB", "#RRGGBB" or "#AARRGGBB".
        public static Color FromHex(string hex)
        {
            string digits = hex.TrimStart('#');
            if (digits.Length == 3)
            {
                digits = string.Concat(digits[0], digits[0], digits[1], digits[1], digits[2], digits[2]);
            }
            if (digits.Length == 6)
            {
                digits = "FF" + digits;
            }
            // A four-digit "#ARGB" string is not expanded in this stub, unlike Xamarin.Essentials.
            return Color.FromArgb(int.Parse(digits, NumberStyles.HexNumber));
        }
    }
}
