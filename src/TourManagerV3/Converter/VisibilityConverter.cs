/*
 * Uses the shared bool converter with Visibility as the output type and its default settings.
 */
using System.Windows;


namespace TALVEVO.TourManagerV3.Converter
{
    public class VisibilityConverter : BoolConverter<Visibility>
    {
    }
}
