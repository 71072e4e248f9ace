/*
 * Lets the user pick and reshape the route. A press does one of three things: it grabs a handle of
 * the segment already selected, or it selects the corner and segment nearest the press, or, when
 * no corner was picked, it grabs the POI marker if it lies within 15 viewport units. Moves while
 * pressed drag whatever was grabbed, and release commits it with FinalizeChanges. Escape first
 * puts a dragged handle or corner back. Corner indices follow the base handler's marker order: 0
 * is the route start and k is the end of segment k-1. The same index therefore picks a marker in
 * the display state and the segment ends to move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALVEVO.TourManagerV3.TourEditor.Segments;
using System.Windows;
using System.Windows.Input;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using static TALVEVO.TourManager.Classes.ViewPortLocationExt;
using GeoCoordinates;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using Microsoft.Maps.MapControl.WPF;
using MapHelper = TALVEVO.TourManager.Classes.MapHelper;

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public class SelectStateHandler : StateHandler
    {
        /// <summary>
        /// Handle of _selectedSegment grabbed by the current press; while it is set, moves reshape
        /// that segment instead of a corner.
        /// </summary>
        private DraggableObject _currentDrag;
        /// <summary>
        /// Where the selected corner stood when it was picked, so BeginCancel can put it back.
        /// </summary>
        Point _originalPointPosition;
        bool _poiSelected = false;
        private Segment _selectedSegment;
        /// <summary>
        /// Corner index of the selection, or -1 when there is none.
        /// </summary>
        private int _selectedPointIndex = -1;

        public override void CleanUp()
        {
            base.CleanUp();
            this._selectedSegment = null;
            this._currentDrag = null;
            _selectedPointIndex = -1;
        }

        public override void BeginCancel()
        {
            // Restoring must happen before base.BeginCancel, because its CleanUp clears the drag,
            // the segment and the index that this step reads.
            if (_currentDrag != null)
            {
                // OriginalPosition with no modifiers returns the handle to where the drag began,
                // and FinalizeChanges commits that the way a release would.
                this._selectedSegment.MoveDraggable(this._currentDrag, this._currentDrag.OriginalPosition, ModifierKeys.None);
                this._selectedSegment.FinalizeChanges();
            }
            else if (_selectedPointIndex >= 0)
            {
                MoveSelectedPoint(_originalPointPosition, true);
            }
            base.BeginCancel();
        }

        protected override void AddCorners(DisplayState state)
        {
            base.AddCorners(state);

            if (_currentDrag == null)
            {
                Segment seg;
                int index;
                // The index is used directly on state.Corners, which the base fills with the start
                // marker first and then one marker per segment end.
                State.GetClosestElement(State.LastMovePosition, out seg, out index);



                if (index >= 0)
                {
                    state.Corners[index].Mode = DisplayModes.Hover;
                }
                // Set after the hover mark, so a selected corner under the pointer shows as
                // changing rather than hover.
                if (_selectedPointIndex >= 0)
                {
                    state.Corners[_selectedPointIndex].Mode = DisplayModes.Changing;
                }
            }
        }

        protected override void AddSegments(DisplayState state)
        {
            base.AddSegments(state);

            // While a corner is being dragged, every segment keeps the normal look set by the
            // base.
            if (_selectedPointIndex < 0)
            {
                Segment seg;
                int index;
                State.GetClosestElement(State.LastMovePosition, out seg, out index);


                foreach (var stateSegment in state.Segments)
                {
                    if (_currentDrag != null)
                    {
                        if (stateSegment.Segment == _selectedSegment)
                        {
                            stateSegment.Mode = DisplayModes.Changing;
                        }
                    }
                    else
                    {
                        if (stateSegment.Segment == this._selectedSegment)
                        {
                            stateSegment.Mode = DisplayModes.Selected;
                        }
                        else if (stateSegment.Segment == seg)
                        {
                            stateSegment.Mode = DisplayModes.Hover;
                        }
                    }
                }
            }
        }

        public override void MouseUp(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseUp(vpl, e);


            // A handle drag commits but keeps the segment selected, because Complete, which would
            // clear the selection, is not called here.
            if (_currentDrag != null)
            {
                _selectedSegment.MoveDraggable(_currentDrag, vpl.Location.ConvertToPoint(), Keyboard.Modifiers);
                _selectedSegment.FinalizeChanges();
                _currentDrag = null;
                OnChangesCompleted();
                Redraw();
            }
            else if (_selectedPointIndex >= 0)
            {
                // Commits the corner at the release point; Complete then clears the selection and
                // raises both completion events.
                MoveSelectedPoint(vpl.Location.ConvertToPoint(), true);
                _selectedPointIndex = -1;
                Complete();
            }
            else if (_poiSelected)
            {
                this._poiSelected = false;
                // The POI's new position is handed on like a change of the route.
                OnChangesCompleted();
            }
        }

        public override void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            // Returns before the base call, so the pointer position used for hover marks is
            // recorded only while the button is down.
            if (!State.IsDown) return;
            base.MouseMove(vpl, e);


            if (_currentDrag != null)
            {
                _selectedSegment.MoveDraggable(_currentDrag, vpl.Location.ConvertToPoint(), Keyboard.Modifiers);
                if (e != null) e.Handled = true;
            }
            else if (_selectedPointIndex >= 0)
            {
                MoveSelectedPoint(vpl.Location.ConvertToPoint(), false);
                if (e != null) e.Handled = true;
            }
            else if (_poiSelected)
            {
                this.MoveSelectedPoi(vpl.Location.ConvertToPoint());
                if (e != null) e.Handled = true;
            }
            else
            {
                if (e != null) e.Handled = false;
            }
            Redraw();

        }

        public override void MouseDown(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseDown(vpl, e);

            // A press on a handle of the segment already selected starts a drag; any other press
            // makes a new selection.
            if (_selectedSegment != null)
            {
                _currentDrag = _selectedSegment.GetDraggable(vpl.Location.ConvertToPoint());
            }

            if (_currentDrag == null)
            {
                this.SelectClosestElement(new Point(vpl.Location.Longitude, vpl.Location.Latitude));
            }

            // The POI is tested only when no corner was picked, so a corner lying on the marker
            // takes precedence.
            if (_selectedPointIndex == -1)
            {
                this._poiSelected = false;

                Point position = vpl.ViewPort;
                Point poiPosition;

                if (State.PoiLocation != null)
                {
                    poiPosition = MapHelper.LocationToViewportPoint(State.PoiLocation);

                    // Compared in viewport units: the POI is hit when the press is less than 15
                    // units from its marker.
                    if (GeometryHelper.PointDistance(ref position, ref poiPosition) < 15.0d)
                    {
                        this._poiSelected = true;
                    }
                }
            }

            Redraw();
        }

        public void SelectClosestElement(Point position)
        {
            State.GetClosestElement(position, out this._selectedSegment, out this._selectedPointIndex);
            _currentDrag = null;

            this._originalPointPosition = State.GetPointPosition(_selectedPointIndex);

        }

        /// <summary>
        /// Moves the selected corner and each segment end that shares it. finalize is false during
        /// a drag and true on release or cancel, so FinalizeChanges runs once per committed move.
        /// </summary>
        private void MoveSelectedPoint(Point position, bool finalize)
        {
            if (_selectedPointIndex < 0)
            {
                return;
            }

            // Without segments the start is the whole route, so start and end move together. On a
            // closed route the start and the end are one point, so both sides move.
            if (_selectedPointIndex == 0)
            {
                if (State.Segments.Count > 0)
                {
                    State.CurrentStartPoint = position;
                    State.CurrentStartPointVpl = new ViewPortLocation() { Location = position.ConvertToLocation() };
                    State.FirstSegment.StartPoint = position;

                    if (finalize)
                    {
                        State.FirstSegment.FinalizeChanges();
                    }

                    if (State.IsClosed)
                    {
                        State.LastSegment.EndPoint = position;
                        State.CurrentEndPoint = position;
                        State.CurrentEndPointVpl = new ViewPortLocation() { Location = position.ConvertToLocation() };
                        if (finalize)
                        {
                            State.LastSegment.FinalizeChanges();
                        }
                    }
                }
                else
                {
                    State.CurrentStartPoint = position;
                    State.CurrentEndPoint = position;
                }
            }
            else if (_selectedPointIndex == State.Segments.Count)
            {
                State.LastSegment.EndPoint = position;
                State.CurrentEndPoint = position;
                State.CurrentEndPointVpl = new ViewPortLocation() { Location = position.ConvertToLocation() };

                if (finalize)
                {
                    State.LastSegment.FinalizeChanges();
                }

                if (State.IsClosed)
                {
                    State.FirstSegment.StartPoint = position;
                    State.CurrentStartPoint = position;
                    // The start marker is drawn from this location.
                    State.CurrentStartPointVpl = new ViewPortLocation() { Location = position.ConvertToLocation() };
                    if (finalize)
                    {
                        State.FirstSegment.FinalizeChanges();
                    }
                }
            }
            else
            {
                // Interior corner k joins segment k-1 and segment k. For example, with three
                // segments index 2 moves Segments[1].EndPoint and Segments[2].StartPoint.
                State.Segments[_selectedPointIndex - 1].EndPoint = position;
                State.Segments[_selectedPointIndex].StartPoint = position;
                if (finalize)
                {
                    State.Segments[_selectedPointIndex - 1].FinalizeChanges();
                    State.Segments[_selectedPointIndex].FinalizeChanges();
                }
            }
        }

        private void MoveSelectedPoi(Point position)
        {
            if (State.Poi == null)
            {
                return;
            }
            State.PoiLocation = position.ConvertToLocation();
            // The image is removed from the old layer before it is added to a new one, because a
            // WPF element can have only one parent.
            State.Poi.Children.Remove(State.PoiImage);
            State.Poi = new MapLayer();
            State.Poi.AddChild(State.PoiImage, State.PoiLocation, PositionOrigin.BottomCenter);
        }
    }
}
