using System;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;
using TALVEVO.TourManagerV3.TourEditor.StateHandler;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// The map editor's view model: the route markup it edits, and the handler that takes the
    /// mouse input (set a start point, draw, select and move, delete).
    /// </summary>
    public class VmTourEditor : VmBase
    {
        private StateHandler _currentStateHandler;
        private Action _resetAction;
        private string _tourData;
        private bool _isMarkupLoaded;
        private string _overlayUri;
        private double _videoPosition;
        private TblTour _tour;
        private TblPoi _poi;

        public VmTourEditor(object args)
            : base(string.Empty, args)
        {
        }

        public int TourId { get; set; }

        /// <summary>
        /// The route's colour as "R,G,B" and its stroke width, as the route is drawn.
        /// </summary>
        public string RouteColor { get; set; }

        public int RouteWidth { get; set; }

        public TblTour Tour
        {
            get { return _tour; }
            set
            {
                _tour = value;
                OnPropertyChanged();
            }
        }

        public TblPoi Poi
        {
            get { return _poi; }
            set
            {
                _poi = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The route as path markup; the view writes it whenever a handler completes a change.
        /// </summary>
        public string TourData
        {
            get { return _tourData; }
            set
            {
                _tourData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set once a route was loaded into the editor; the view then fits the map to it.
        /// </summary>
        public bool IsMarkupLoaded
        {
            get { return _isMarkupLoaded; }
            private set
            {
                _isMarkupLoaded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The address format of the overlay tiles shown under the route.
        /// </summary>
        public string OverlayUri
        {
            get { return _overlayUri; }
            set
            {
                _overlayUri = value;
                OnPropertyChanged();
            }
        }

        public double VideoPosition
        {
            get { return _videoPosition; }
            set
            {
                _videoPosition = value;
                OnPropertyChanged();
            }
        }

        public StateHandler CurrentStateHandler
        {
            get { return _currentStateHandler; }
            private set
            {
                _currentStateHandler = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The view hands over its reset once its map is ready; the route is loaded then.
        /// </summary>
        public Action ResetAction
        {
            get { return _resetAction; }
            set
            {
                _resetAction = value;
                // The view listens only from now on, so what the page set before is raised again.
                OnPropertyChanged(nameof(Tour));
                OnPropertyChanged(nameof(OverlayUri));
                LoadRoute();
            }
        }

        public VmCommand NewRoute { get; private set; }

        public VmCommand Draw { get; private set; }

        public VmCommand Select { get; private set; }

        public VmCommand Delete { get; private set; }

        public VmCommand VideoSync { get; private set; }

        protected override void InitializeCommands()
        {
            // A new route starts from an empty editor state with its start point.
            NewRoute = new VmCommand(Resources.RadioButtonNew, () =>
            {
                TourData = null;
                LoadRoute();
            });
            Draw = new VmCommand(Resources.RadioButtonDrawCubicBezier, () => SetHandler(new DrawStateHandler()), IsRouteStarted);
            Select = new VmCommand(Resources.RadioButtonSelect, () => SetHandler(new SelectStateHandler()));
            Delete = new VmCommand(Resources.RadioButtonDelete, () => SetHandler(new DeleteStateHandler()));
            // Sync points are stored for the saved tour, so only a saved tour with a route syncs.
            VideoSync = new VmCommand(Resources.RadioButtonVideoSync, () => SetHandler(new VideoSyncStateHandler()), () => TourId > 0 && IsRouteStarted());
        }

        private bool IsRouteStarted()
        {
            return CurrentStateHandler?.EditorState?.IsStarted == true;
        }

        /// <summary>
        /// Starts the view's editor state anew and loads the route into it: a route opens for
        /// selecting, no route for setting its start point.
        /// </summary>
        private void LoadRoute()
        {
            _resetAction?.Invoke();
            if (Poi != null)
            {
                // A POI opens for selecting, so it can be moved; the view places it.
                SetHandler(new SelectStateHandler());
                OnPropertyChanged(nameof(Poi));
                return;
            }
            if (string.IsNullOrEmpty(TourData))
            {
                SetHandler(new StartPointStateHandler());
                CurrentStateHandler.EditorState.CustomColor = RouteColor;
                CurrentStateHandler.EditorState.StrokeWidth = RouteWidth;
                return;
            }
            SetHandler(new SelectStateHandler());
            CurrentStateHandler.EditorState.LoadPathMarkupData(TourData, RouteColor, RouteWidth);
            CurrentStateHandler.Redraw();
            IsMarkupLoaded = true;
        }

        /// <summary>
        /// Takes the POI's position after it was moved on the map.
        /// </summary>
        public void SetPoiPosition(double latitude, double longitude)
        {
            Poi.Coordinates.Lat = latitude;
            Poi.Coordinates.Lon = longitude;
            OnPropertyChanged("PoiPosition");
        }

        /// <summary>
        /// The view gives every new handler its editor state. Once the start point is set, drawing
        /// follows.
        /// </summary>
        private void SetHandler(StateHandler handler)
        {
            if (handler is StartPointStateHandler)
            {
                handler.OperationCompleted += (sender, e) => SetHandler(new DrawStateHandler());
            }
            CurrentStateHandler = handler;
            if (handler.EditorState != null)
            {
                handler.Redraw();
            }
            VmCommand.RaiseCanExecuteChanged();
        }
    }
}
