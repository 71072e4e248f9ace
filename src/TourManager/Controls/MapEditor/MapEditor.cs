using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;
using TALVEVO.TourManager.Classes;
using TALVEVO.TourManager.Classes.MapShapes;
using TALVEVO.TourManager.Classes.Statehandlers;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    /// <summary>
    /// The map-editor library's control: a map that shows the editor state's route and hands the
    /// mouse input to the current mode's handler.
    /// </summary>
    public class MapEditor : UserControl
    {
        private StateHandler _stateHandler;

        public MapEditor()
        {
            Map = new Map();
            Content = Map;
            State = new EditorState { MapControl = Map, MapEditor = this };
            State.RefreshRequired += (sender, e) => Draw();
            // The library projects every location through MapHelper, so its map is this one.
            Loaded += (sender, e) => MapHelper.MapControl = Map;
            Map.MouseLeftButtonDown += (sender, e) => StateHandler?.MouseDown(new ViewPortLocation(e.GetPosition(Map), Map));
            Map.MouseMove += (sender, e) => StateHandler?.MouseMove(new ViewPortLocation(e.GetPosition(Map), Map), e);
            Map.MouseLeftButtonUp += (sender, e) => StateHandler?.MouseUp(new ViewPortLocation(e.GetPosition(Map), Map));
        }

        public Map Map { get; }

        public EditorState State { get; }

        /// <summary>
        /// The current mode; it works on this control's editor state.
        /// </summary>
        public StateHandler StateHandler
        {
            get { return _stateHandler; }
            set
            {
                _stateHandler = value;
                _stateHandler?.AttachState(State);
                _stateHandler?.Redraw();
            }
        }

        /// <summary>
        /// Replaces the drawn route with the editor state's display: markers become map points,
        /// paths map tour paths; tile layers stay.
        /// </summary>
        private void Draw()
        {
            foreach (var child in Map.Children.OfType<UIElement>().Where(x => !(x is MapTileLayer)).ToList())
            {
                Map.Children.Remove(child);
            }
            foreach (Path path in State.DispState.Generate(State.CustomColor, State.StrokeWidth))
            {
                if (path.Data is RectangleGeometry || path.Data is EllipseGeometry)
                {
                    Map.Children.Add(new MapPoint(path));
                }
                else if (path.Data is PathGeometry)
                {
                    Map.Children.Add(new MapTourPath(path));
                }
            }
        }
    }
}
