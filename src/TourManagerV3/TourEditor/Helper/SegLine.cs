/*
 * Plain data record pairing a tour segment with the display mode it is to be drawn in.
 */
using System.Windows;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using TALVEVO.TourManagerV3.TourEditor.Segments;

namespace TALVEVO.TourManagerV3.TourEditor.Helper
{
    public class SegLine
    {
        #region Fields

        public Segment Segment;
        public DisplayModes Mode;

        #endregion
    }
}
