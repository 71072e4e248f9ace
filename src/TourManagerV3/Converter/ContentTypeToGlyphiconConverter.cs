/*
 * Maps a content type value to a one-character glyph string for display, and returns an empty
 * string for anything that is not an EnumContentTypes value. Each listed type has its own code
 * point, and types without a case share the default glyph. Converting back is not supported and
 * yields DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TALVEVO.TourManagerV3.Enums;

namespace TALVEVO.TourManagerV3.Converter
{
    public class ContentTypeToGlyphiconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is EnumContentTypes))
            {
                return string.Empty;
            }

            switch ((EnumContentTypes) value)
            {
                case EnumContentTypes.Video360:
                    return "\uE764";
                case EnumContentTypes.Video:
                    return "\uE009";
                case EnumContentTypes.AudioPoiAzure:
                    return "\uE018";
                case EnumContentTypes.AudioBackground:
                    return "\uE504";
                case EnumContentTypes.Overlay:
                    return "\uE319";
                case EnumContentTypes.Image:
                    return "\uE738";
                case EnumContentTypes.FontPack:
                    return "\uE605";
                // AudioVideoMono and AudioVideoStereo have no case of their own and land here.
                default:
                    return "\uE195";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
