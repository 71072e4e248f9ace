/*
 * A corner marker for DisplayState: position, marker style and display mode.
 */
using System.Windows;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    public class Marker
    {
        public Point Position;
        public MarkerStyles Style;
        public DisplayModes Mode;
    }
}
