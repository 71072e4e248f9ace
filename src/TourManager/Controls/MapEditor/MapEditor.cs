using System.Windows.Controls;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    /// <summary>
    /// The map editor control of the V2 library. Its issue (the V2 library) fills it.
    /// </summary>
    public class MapEditor : UserControl
    {
    }
}
