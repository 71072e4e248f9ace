/*
 * Converts between "R,G,B" text and a WPF Color. Null text, or text without exactly two commas,
 * gives red (255,0,0). Otherwise each part is parsed as a byte, and a part that cannot be parsed
 * or is out of range becomes 0; for example, "10,300,x" yields (10,0,0). ConvertBack writes the
 * channels in the same comma-separated form, without spaces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;


namespace TALVEVO.TourManagerV3.Converter
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var s = string.Empty;
            if (value != null)
            {
                s = value.ToString();
            }

            var result = new List<byte>();
            // Exactly two commas always split into three parts, so result holds the three entries
            // that are read at the end.
            if (string.IsNullOrEmpty(s) || s.Count(e => e == ',') != 2)
            {
                result = new List<byte> {255, 0, 0};
            }
            else
            {
                foreach (var part in s.Split(','))
                {
                    try
                    {
                        var b = System.Convert.ToByte(part);
                        result.Add(b);
                    }
                    catch
                    {
                        result.Add(0);
                    }
                }
            }

            return Color.FromRgb(result[0], result[1], result[2]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var c = (Color) value;
            return c.R + "," + c.G + "," + c.B;
        }
    }
}
