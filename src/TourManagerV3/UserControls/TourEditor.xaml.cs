/*
 * Hosts the map used to edit a tour and connects it to the tour editor view model. The constructor
 * only prepares an editor state and a deferred LoadAction, and the map exists only once that
 * action has run. Mouse events on the map go to whichever state handler the view model currently
 * holds, and those handlers share this control's editor state. Property changes on the view model
 * drive the rest: switching handlers, video sync, zoom to fit, overlay tiles, POI and tour icons,
 * and clearing drawn shapes. When the editor state asks for a refresh, the map's children are
 * rebuilt from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using TALVEVO.TourManagerV3.TourEditor.MapShapes;
using TALVEVO.TourManagerV3.TourEditor.StateHandler;
using TALVEVO.TourManagerV3.TourEditor.VideoSync;
using Microsoft.Maps.MapControl.WPF;
using Database.Enums;
using TALVEVO.TourManagerV3.Annotations;
using Path = System.Windows.Shapes.Path;
using MapHelper = TALVEVO.TourManager.Classes.MapHelper;

namespace TALVEVO.TourManagerV3.UserControls
{
    /// <summary>
    ///     Interaction logic for TourEditor.xaml
    /// </summary>
    public partial class TourEditor

    {
        /// <summary>
        /// Overlay layer built from ViewModel.OverlayUri; it survives refreshes because the refresh
        /// handler removes every child except MapTileLayer instances.
        /// </summary>
        private MapTileLayer _tileLayer;
        /// <summary>
        /// Drawing state given to any state handler that has none; Reset replaces it and moves the
        /// RefreshRequired subscription to the new instance.
        /// </summary>
        private EditorState _editorState;
        /// <summary>
        /// Set only while a VideoSyncStateHandler is current and set to null when another handler
        /// becomes current; the VideoPosition branch reads it.
        /// </summary>
        private VideoWaySync _videoWaySync;
        /// <summary>
        /// The Poi branch hands its new layer to the editor state and then sets this back to null,
        /// so the refresh handler's exception for it rarely applies.
        /// </summary>
        private MapLayer _currentPoi;
        /// <summary>
        /// Tour icon layer; the refresh handler adds it back if a rebuild removed it.
        /// </summary>
        private MapLayer _tourImage;

        /// <summary>
        /// Changes to this property, for example through a binding, are copied into
        /// ViewModel.VideoPosition by the callback.
        /// </summary>
        public static DependencyProperty VideoPositionProperty = DependencyProperty.Register("VideoPosition", typeof(double), typeof(TourEditor), new PropertyMetadata()
        {
            PropertyChangedCallback = VideoPositionPropertyChanged
        }
        );

        public double VideoPosition
        {
            get { return (double)this.GetValue(VideoPositionProperty); }
            set { this.SetValue(VideoPositionProperty, value); }
        }

        /// <summary>
        /// The cast holds because the property is registered with TourEditor as owner.
        /// </summary>
        private static void VideoPositionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var thisTourEditor = (TourEditor)sender;
            thisTourEditor.ViewModel.VideoPosition = (double)args.NewValue;
        }

        /// <summary>
        /// InitializeComponent is not called here, so TheMap stays null until LoadAction has run.
        /// </summary>
        public TourEditor()
        {
            _editorState = new EditorState() { MapEditor = this };
            _editorState.RefreshRequired += EditorStateOnRefreshRequired;
            // The view model is initialized first, then the XAML tree is built, then TheMap is
            // registered and view model events are wired, so no property change can reach a
            // handler before the map exists.
            LoadAction = async () =>
            {
                await ViewModel.InitializeViewModel();
                InitializeComponent();
                MapHelper.MapControl = TheMap;
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
                ViewModel.ResetAction = Reset;

            };
        }
        public event EventHandler PoiLocationChanged;
        /// <summary>
        /// Listeners receive the editor state's POI location as the sender, not this control.
        /// </summary>
        public void OnPoiLocationChanged()
        {
            PoiLocationChanged?.Invoke(_editorState.PoiLocation, EventArgs.Empty);
        }

        public event EventHandler TourUiDataChanged;

        /// <summary>
        /// The sender is the path markup serialized with the same arguments used when markup is
        /// saved to TourData.
        /// </summary>
        public void OnTourUiDataChanged()
        {
            TourUiDataChanged?.Invoke(_editorState.SavePathMarkupData(1d, false), EventArgs.Empty);
        }
        /// <summary>
        /// Returns while TheMap is null, because a refresh can come before LoadAction has built the
        /// XAML tree.
        /// </summary>
        void EditorStateOnRefreshRequired(object sender, EventArgs eventArgs)
        {
            if (TheMap == null)
            {
                return;
            }

            // Runs backwards so RemoveAt does not shift the children still to be checked.
            for (var i = TheMap.Children.Count - 1; i >= 0; i--)
            {
                if (!(TheMap.Children[i] is MapTileLayer))
                {
                    if (ViewModel.Poi == null || TheMap.Children[i] != _currentPoi)
                    {
                        TheMap.Children.RemoveAt(i);
                    }
                }
            }

            // Each generated element is cast to Path; rectangles and ellipses become MapPoint,
            // lines are skipped, and any other geometry becomes MapTourPath.
            foreach (UIElement path in _editorState.DispState.Generate(_editorState.CustomColor, _editorState.StrokeWidth))
            {
                if (((Path)path).Data is RectangleGeometry)
                {
                    TheMap.Children.Add(new MapPoint(path));
                }
                else if (((Path)path).Data is LineGeometry)
                {
                    continue;
                }
                else if (((Path)path).Data is EllipseGeometry)
                {
                    TheMap.Children.Add(new MapPoint(path));
                }
                else
                {
                    TheMap.Children.Add(new MapTourPath(path));
                }
            }



            // The POI and the tour icon are added after the shapes, so they are drawn above them.
            if (_editorState.Poi != null)
            {
                TheMap.Children.Add(_editorState.Poi);
            }

            // The Contains check stops the same element from being added twice, since a UI element
            // can have only one parent.
            if (_tourImage != null && !TheMap.Children.Contains(_tourImage))
            {
                TheMap.Children.Add(_tourImage);
            }
        }

        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "CurrentStateHandler")
            {
                // A handler that already has its own editor state keeps it; only its MapControl is
                // updated. ChangesCompleted is subscribed again each time this property changes.
                if (ViewModel.CurrentStateHandler.EditorState == null)
                {
                    ViewModel.CurrentStateHandler.AttachState(_editorState);
                }
                ViewModel.CurrentStateHandler.EditorState.MapControl = TheMap;
                ViewModel.CurrentStateHandler.ChangesCompleted += CurrentStateHandlerOnChangesCompleted;
                // InitVideoSync runs before FlattenedPoints is read. The sync object is then built
                // from the tour id and those points, and its data and the current video position
                // are handed to the handler.
                if (ViewModel.CurrentStateHandler is VideoSyncStateHandler)
                {
                    var videoSyncStateHandler = (VideoSyncStateHandler)ViewModel.CurrentStateHandler;
                    videoSyncStateHandler.InitVideoSync();
                    _videoWaySync = new VideoWaySync(ViewModel.TourId, (videoSyncStateHandler.FlattenedPoints).ToList());
                    videoSyncStateHandler.TimePointData = _videoWaySync.PointTimeData;
                    videoSyncStateHandler.SyncPoints = _videoWaySync.VideoSyncPoints;
                    videoSyncStateHandler.VideoWaySyncObject = _videoWaySync;
                    videoSyncStateHandler.CurrentTime = (long)ViewModel.VideoPosition;
                    videoSyncStateHandler.CurrentPoint = _videoWaySync.GetTimePointPosition((int)ViewModel.VideoPosition);

                }
                else
                {
                    _videoWaySync = null;
                }
            }
            else if (propertyChangedEventArgs.PropertyName == "VideoPosition" && ViewModel.CurrentStateHandler is VideoSyncStateHandler)
            {

                // Depends on _videoWaySync having been built when the sync handler became current.
                var position = _videoWaySync.GetTimePointPosition((int)ViewModel.VideoPosition);
                var videoSyncStateHandler = (VideoSyncStateHandler)ViewModel.CurrentStateHandler;
                videoSyncStateHandler.VideoWaySyncObject = _videoWaySync;
                videoSyncStateHandler.CurrentPoint = position;
                videoSyncStateHandler.CurrentTime = (int)ViewModel.VideoPosition;

            }
            else if (propertyChangedEventArgs.PropertyName == "IsMarkupLoaded")
            {
                // Zoom to fit is skipped when markup is not loaded, or while a delete, draw or
                // video-sync handler is active, so those modes keep the user's view.
                if (_editorState == null)
                {
                    return;
                }
                if (ViewModel.IsMarkupLoaded == false)
                {
                    return;
                }
                if (ViewModel.CurrentStateHandler != null)
                {
                    if (ViewModel.CurrentStateHandler is DeleteStateHandler || ViewModel.CurrentStateHandler is DrawStateHandler || ViewModel.CurrentStateHandler is VideoSyncStateHandler)
                    {
                        return;
                    }
                }
                // X is used as longitude and Y as latitude. The view adds half the width on each
                // side and three quarters of the height above and below. For bounds 0.2 wide and
                // 0.1 high, the view spans 0.4 by 0.25.
                var rect = _editorState.GetBounds();
                var marginX = rect.Width * .5;
                var marginY = rect.Height * .75;
                var topleft = new Location(rect.TopLeft.Y - marginY, rect.TopLeft.X - marginX);
                var bottom = new Location(rect.BottomRight.Y + marginY, rect.BottomRight.X + marginX);
                TheMap.SetView(new LocationRect(topleft, bottom));
            }
            else if (propertyChangedEventArgs.PropertyName == "OverlayUri")
            {
                // The old overlay is removed first, so an empty or whitespace OverlayUri leaves
                // the map without an overlay.
                if (_tileLayer != null && TheMap.Children.Contains(_tileLayer))
                {
                    TheMap.Children.Remove(_tileLayer);
                }
                if (string.IsNullOrWhiteSpace(ViewModel.OverlayUri))
                {
                    return;
                }
                _tileLayer = new MapTileLayer();
                var tileSource = new TileSource() { UriFormat = ViewModel.OverlayUri, Visibility = Visibility.Visible };
                _tileLayer.TileSource = tileSource;
                // Index 0 draws the overlay beneath every other child.
                TheMap.Children.Insert(0, _tileLayer);
            }
            else if (propertyChangedEventArgs.PropertyName == "Poi")
            {
                if (_currentPoi != null)
                {
                    TheMap.Children.Remove(_currentPoi);
                }
                // With no POI, or no high-resolution image for it, nothing is drawn for the POI.
                if (ViewModel.Poi == null)
                {
                    _currentPoi = null;
                    return;
                }
                if (ViewModel?.Poi?.ImageMapVideo?.ImageHigh == null)
                {
                    _currentPoi = null;
                    return;
                }
                _currentPoi = new MapLayer();
                var src = GetImageFromUrl(ViewModel.Poi.ImageMapVideo.ImageHigh);
                // The image takes the bitmap's own width and height.
                var myPoiImage = new Image { Source = src, Width = src.Width, Height = src.Height };
                var location = new Location(ViewModel.Poi.Coordinates.Lat, ViewModel.Poi.Coordinates.Lon);
                // BottomCenter anchors the image's bottom middle at the coordinates, so the image
                // stands on the point.
                _currentPoi.AddChild(myPoiImage, location, PositionOrigin.BottomCenter);
                // The editor state holds the POI, so that the select handler can move it; the map
                // shows it from there.
                _editorState.Poi = _currentPoi;
                _editorState.PoiImage = myPoiImage;
                _editorState.PoiLocation = location;
                _currentPoi = null;
                // Redraw lets the current handler show the POI it now finds in the editor state.
                ViewModel.CurrentStateHandler?.Redraw();

            }

            else if (propertyChangedEventArgs.PropertyName == "TourData")
            {
                //needs to be null
                if (ViewModel.TourData == null)
                {
                    // Only drawn points and paths are removed; the overlay, POI and tour icon stay
                    // on the map.
                    for (var i = TheMap.Children.Count - 1; i >= 0; i--)
                    {
                        if (TheMap.Children[i] is MapPoint || TheMap.Children[i] is MapTourPath)
                        {
                            TheMap.Children.RemoveAt(i);
                        }
                    }
                }
            }
            else if (propertyChangedEventArgs.PropertyName == "Tour")
            {
                if (_tourImage != null)
                {
                    TheMap.Children.Remove(_tourImage);
                }
                // A tour icon needs both an icon position and a high-resolution image; without
                // either, no icon is shown.
                if (ViewModel.Tour?.TourIconPosition == null || ViewModel.Tour.ImageMapVideo?.ImageHigh == null)
                {
                    _tourImage = null;
                    return;
                }
                _tourImage = new MapLayer();
                var src = GetImageFromUrl(ViewModel.Tour.ImageMapVideo.ImageHigh);
                var myPoiImage = new Image { Source = src, Width = src.Width, Height = src.Height };
                var location = new Location(ViewModel.Tour.TourIconPosition.Vector.Lat, ViewModel.Tour.TourIconPosition.Vector.Lon);
                _tourImage.AddChild(myPoiImage, location, PositionOrigin.BottomCenter);
                TheMap.Children.Add(_tourImage);
            }

        }

        /// <summary>
        /// Downloads the image synchronously and buffers the whole response in memory before
        /// decoding it. Returns null when the response has no stream, and the URL must be absolute.
        /// </summary>
        private ImageSource GetImageFromUrl(string url)
        {

            var bitmapData = new BitmapImage();
            var request = WebRequest.Create(new Uri(url, UriKind.Absolute));
            request.Timeout = -1;

            var stream = request.GetResponse().GetResponseStream();

            if (stream == null)
            {
                return null;
            }
            var imageReader = new BinaryReader(stream);
            var memoryStream = new MemoryStream();

            // Copies in 100-byte chunks until Read returns 0 at the end of the stream.
            var buffer = new byte[100];
            var bytesRead = imageReader.Read(buffer, 0, 100);

            while (bytesRead > 0)
            {
                memoryStream.Write(buffer, 0, bytesRead);
                bytesRead = imageReader.Read(buffer, 0, 100);
            }
            // Closing the reader closes the response stream, which hands the connection back.
            imageReader.Close();
            bitmapData.BeginInit();
            // The buffer is rewound so the decoder reads from the first byte.
            memoryStream.Seek(0, SeekOrigin.Begin);
            bitmapData.StreamSource = memoryStream;
            bitmapData.EndInit();
            return bitmapData;
        }
        /// <summary>
        /// After a handler finishes an edit, its markup is saved to TourData.
        /// </summary>
        private void CurrentStateHandlerOnChangesCompleted(object sender, EventArgs eventArgs)
        {
            ViewModel.TourData = ViewModel.CurrentStateHandler.EditorState.SavePathMarkupData(1d, false);
            // A POI moved on the map takes its new position.
            if (ViewModel.Poi != null && _editorState.PoiLocation != null)
            {
                ViewModel.SetPoiPosition(_editorState.PoiLocation.Latitude, _editorState.PoiLocation.Longitude);
            }
        }

        /// <summary>
        /// Hides the base property with a typed accessor; the cast fails if the base holds any
        /// other view model type.
        /// </summary>
        public new ViewModel.VmTourEditor ViewModel
        {
            get { return (ViewModel.VmTourEditor)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// The mouse handlers turn the pointer position into a ViewPortLocation and pass it on;
        /// with no view model or handler, the event is ignored.
        /// </summary>
        private void TheMap_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var point = new ViewPortLocation(e.GetPosition(TheMap), TheMap);
            ViewModel?.CurrentStateHandler?.MouseDown(point, e);
        }

        private void TheMap_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var point = new ViewPortLocation(e.GetPosition(TheMap), TheMap);
            ViewModel?.CurrentStateHandler?.MouseUp(point, e);
        }

        private void TheMap_OnMouseMove(object sender, MouseEventArgs e)
        {
            var point = new ViewPortLocation(e.GetPosition(TheMap), TheMap);
            ViewModel?.CurrentStateHandler?.MouseMove(point, e);
        }

        /// <summary>
        /// Hides the base Reset and is reached through ViewModel.ResetAction. The old state is
        /// unsubscribed so it can no longer trigger refreshes, and a fresh state replaces it.
        /// </summary>
        public new void Reset()
        {
            if (_editorState != null)
            {
                _editorState.RefreshRequired -= EditorStateOnRefreshRequired;
            }
            _editorState = new EditorState() { MapEditor = this };
            _editorState.RefreshRequired += EditorStateOnRefreshRequired;
            _editorState.IsClosed = false;
            _editorState.IsStarted = false;
        }
    }
}
