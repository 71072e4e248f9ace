/*
 * Pairs a segment with the display mode DisplayState draws it in.
 */
namespace TALVEVO.TourManager.Controls.MapEditor
{
    public class SegLine
    {
        public Seg Segment;
        public DisplayModes Mode;
    }
}
