// Stand-in for the Bing Maps WPF control (no registry serves it): a panel that projects locations
// with Web Mercator from a centre and a zoom level and places its layers and shapes with it. A
// left-button drag that the map's other handlers leave unhandled pans it, the mouse wheel zooms
// around the cursor. No map tiles are drawn.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Map : Panel
    {
        private const double TileSize = 256;
        private const double MinZoomLevel = 1;
        private const double MaxZoomLevel = 21;
        private Location _center = new Location(0, 0);
        private double _zoomLevel = 1;
        private LocationRect _pendingView;
        private Point? _lastMousePosition;

        public Map()
        {
            Background = Brushes.WhiteSmoke;
            ClipToBounds = true;
        }

        public Location Center
        {
            get { return _center; }
            set
            {
                _center = value;
                OnViewChanged();
            }
        }

        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                _zoomLevel = value;
                OnViewChanged();
            }
        }

        public LocationRect BoundingRectangle =>
            new LocationRect(ViewportPointToLocation(new Point(0, 0)), ViewportPointToLocation(new Point(ActualWidth, ActualHeight)));

        /// <summary>
        /// Centres the rectangle and takes the highest zoom level at which it fits the control.
        /// </summary>
        public void SetView(LocationRect rect)
        {
            // Before the control has its size the fit waits for it.
            _pendingView = ActualWidth > 0 && ActualHeight > 0 ? null : rect;
            var northWest = ToWorld(new Location(rect.North, rect.West), 0);
            var southEast = ToWorld(new Location(rect.South, rect.East), 0);
            var width = Math.Max(southEast.X - northWest.X, 1e-9);
            var height = Math.Max(southEast.Y - northWest.Y, 1e-9);
            var scale = Math.Min(Math.Max(ActualWidth, 1) / width, Math.Max(ActualHeight, 1) / height);
            _zoomLevel = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, Math.Log(scale, 2)));
            _center = FromWorld(new Point((northWest.X + southEast.X) / 2, (northWest.Y + southEast.Y) / 2), 0);
            OnViewChanged();
        }

        public Point LocationToViewportPoint(Location location)
        {
            var point = ToWorld(location, _zoomLevel);
            var center = ToWorld(_center, _zoomLevel);
            return new Point(point.X - center.X + ActualWidth / 2, point.Y - center.Y + ActualHeight / 2);
        }

        public Location ViewportPointToLocation(Point viewportPoint)
        {
            var center = ToWorld(_center, _zoomLevel);
            return FromWorld(new Point(viewportPoint.X - ActualWidth / 2 + center.X, viewportPoint.Y - ActualHeight / 2 + center.Y), _zoomLevel);
        }

        /// <summary>
        /// Web Mercator: the pixel of a location in the world map at this zoom level.
        /// </summary>
        private static Point ToWorld(Location location, double zoomLevel)
        {
            var size = TileSize * Math.Pow(2, zoomLevel);
            var sinLatitude = Math.Sin(location.Latitude * Math.PI / 180);
            var x = (location.Longitude + 180) / 360 * size;
            var y = (0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI)) * size;
            return new Point(x, y);
        }

        private static Location FromWorld(Point point, double zoomLevel)
        {
            var size = TileSize * Math.Pow(2, zoomLevel);
            var longitude = point.X / size * 360 - 180;
            var latitude = 90 - 360 * Math.Atan(Math.Exp((point.Y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            return new Location(latitude, longitude);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Added after the handlers that the map's XAML attaches, so a drag pans only where
            // they left the move unhandled.
            AddHandler(MouseMoveEvent, new MouseEventHandler(PanOnMouseMove), true);
        }

        private void PanOnMouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(this);
            if (!e.Handled && e.LeftButton == MouseButtonState.Pressed && _lastMousePosition.HasValue)
            {
                // The location that was under the cursor follows it.
                Center = ViewportPointToLocation(new Point(ActualWidth / 2 + _lastMousePosition.Value.X - position.X, ActualHeight / 2 + _lastMousePosition.Value.Y - position.Y));
            }
            _lastMousePosition = position;
        }

        /// <summary>
        /// One zoom level a wheel notch; the location under the cursor stays there.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            var position = e.GetPosition(this);
            var location = ViewportPointToLocation(position);
            _zoomLevel = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, _zoomLevel + e.Delta / 120.0));
            var point = ToWorld(location, _zoomLevel);
            Center = FromWorld(new Point(point.X - position.X + ActualWidth / 2, point.Y - position.Y + ActualHeight / 2), _zoomLevel);
            e.Handled = true;
        }

        private void OnViewChanged()
        {
            InvalidateLayers(this);
        }

        internal static void InvalidateLayers(Panel panel)
        {
            panel.InvalidateArrange();
            foreach (var child in panel.Children.OfType<Panel>())
            {
                InvalidateLayers(child);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (_pendingView != null)
            {
                SetView(_pendingView);
            }
            OnViewChanged();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect(finalSize));
            }
            return finalSize;
        }

        internal static Map Of(DependencyObject element)
        {
            var parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is Map))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (Map)parent;
        }
    }

    /// <summary>
    /// Places each child added with <see cref="AddChild"/> on its location; other children fill
    /// the layer.
    /// </summary>
    public class MapLayer : Panel
    {
        private static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached(
            "Position", typeof(Location), typeof(MapLayer));
        private static readonly DependencyProperty PositionOriginProperty = DependencyProperty.RegisterAttached(
            "PositionOrigin", typeof(PositionOrigin), typeof(MapLayer));

        public void AddChild(UIElement element, Location location, PositionOrigin origin)
        {
            element.SetValue(PositionProperty, location);
            element.SetValue(PositionOriginProperty, origin);
            Children.Add(element);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var map = Map.Of(this);
            foreach (UIElement child in Children)
            {
                var location = (Location)child.GetValue(PositionProperty);
                if (location == null || map == null)
                {
                    child.Arrange(new Rect(finalSize));
                    continue;
                }
                var origin = (PositionOrigin)child.GetValue(PositionOriginProperty);
                var point = map.LocationToViewportPoint(location);
                var size = child.DesiredSize;
                child.Arrange(new Rect(new Point(point.X - origin.X * size.Width, point.Y - origin.Y * size.Height), size));
            }
            return finalSize;
        }
    }

    public class TileSource
    {
        public string UriFormat { get; set; }

        public Visibility Visibility { get; set; }
    }

    /// <summary>
    /// Holds the tile source of an overlay; the stand-in draws no tiles.
    /// </summary>
    public class MapTileLayer : Panel
    {
        public TileSource TileSource { get; set; }
    }

    /// <summary>
    /// A shape drawn through its locations: whenever it is arranged (after every change of the
    /// map's view) the locations are projected into viewport points and handed to
    /// <see cref="ProjectedPoints"/>.
    /// </summary>
    public abstract class MapShapeBase : Panel
    {
        protected MapShapeBase(Shape shape)
        {
            EncapsulatedShape = shape;
            Children.Add(shape);
        }

        protected Shape EncapsulatedShape { get; }

        public LocationCollection Locations { get; set; }

        public Brush Fill
        {
            get { return EncapsulatedShape.Fill; }
            set { EncapsulatedShape.Fill = value; }
        }

        public Brush Stroke
        {
            get { return EncapsulatedShape.Stroke; }
            set { EncapsulatedShape.Stroke = value; }
        }

        public double StrokeThickness
        {
            get { return EncapsulatedShape.StrokeThickness; }
            set { EncapsulatedShape.StrokeThickness = value; }
        }

        protected abstract PointCollection ProjectedPoints { get; set; }

        protected override Size MeasureOverride(Size availableSize)
        {
            EncapsulatedShape.Measure(availableSize);
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var map = Map.Of(this);
            if (map != null && Locations != null)
            {
                ProjectedPoints = new PointCollection(Locations.Select(map.LocationToViewportPoint));
            }
            EncapsulatedShape.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
