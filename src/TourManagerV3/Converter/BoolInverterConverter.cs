/*
 * Sets up the shared bool converter so true maps to false, false maps to true, and null maps to
 * false.
 */
namespace TALVEVO.TourManagerV3.Converter
{
    public class BoolInverterConverter : BoolConverter<bool>
    {
        public BoolInverterConverter()
        {
            TrueValue = false;
            FalseValue = true;
            NullValue = false;
        }
    }
}
