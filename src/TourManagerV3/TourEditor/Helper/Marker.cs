/*
 * Plain data record pairing a screen point with the display mode and marker style to draw it in.
 */
using System.Windows;
using TALVEVO.TourManagerV3.TourEditor.Enums;

namespace TALVEVO.TourManagerV3.TourEditor.Helper
{
    public class Marker
    {

        #region Fields

        public Point Position;
        public DisplayModes Mode;
        public MarkerStyles Style;

        #endregion

    }
}
