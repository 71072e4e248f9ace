/*
 * Base class for the editor's mouse and keyboard modes. It records the pointer state in the shared
 * EditorState, rebuilds the display after each change and signals when an edit or a whole
 * operation ends. AttachState must run before the other members are used, because they read and
 * write State throughout. Redraw builds a fresh DisplayState in a fixed order: filled shape,
 * corner markers, then segment lines. Subclasses override those steps to add or restyle items,
 * usually after calling the base. Escape cancels through BeginCancel until the next press, and
 * Ctrl toggles IsSnapped.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TALVEVO.TourManagerV3.TourEditor.Segments;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TALVEVO.TourManagerV3.Annotations;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using static TALVEVO.TourManager.Classes.ViewPortLocationExt;
using GeoCoordinates;
using TALVEVO.TourManagerV3.TourEditor.Helper;

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public abstract class StateHandler : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by Complete when the whole operation is over; ChangesCompleted can also fire
        /// alone, for an edit that keeps the operation going.
        /// </summary>
        public event EventHandler OperationCompleted;
        protected virtual void OnOperationCompleted()
        {
            OperationCompleted?.Invoke(this, EventArgs.Empty);
        }


        public event EventHandler ChangesCompleted;

        protected virtual void OnChangesCompleted()
        {
            ChangesCompleted?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// CleanUp runs before Redraw so the new display no longer shows the handler's temporary
        /// items. The events fire last, once State is up to date.
        /// </summary>
        protected virtual void Complete()
        {
            CleanUp();
            Redraw();
            OnChangesCompleted();
            OnOperationCompleted();
        }

        public EditorState EditorState
        {
            get
            {
                return State;
            }
        }


        /// <summary>
        /// Set by Escape and cleared only by the next press, so the moves and releases in between
        /// can skip their edit.
        /// </summary>
        protected bool IsCanceled;

        public virtual void AttachState(EditorState state)
        {
            State = state;
        }


        public virtual void CleanUp()
        {

        }

        protected bool IsSnapped;

        protected EditorState State;

        public virtual void BeginCancel()
        {
            IsCanceled = true;
            this.CleanUp();
            Redraw();
        }

        public virtual void EndCancel()
        {
            IsCanceled = false;
        }

        /// <summary>
        /// Replays the last pointer move with null event args so the display reflects the new
        /// IsSnapped at once; overrides of MouseMove must therefore accept e == null.
        /// </summary>
        public virtual void BeginSnap()
        {
            IsSnapped = true;
            this.MouseMove(State.LastMovePositionVpl, null);
            Redraw();
        }

        public virtual void EndSnap()
        {
            IsSnapped = false;
            this.MouseMove(State.LastMovePositionVpl, null);
            Redraw();
        }

        public virtual void KeyDown(Key key)
        {
            switch (key)
            {
                case Key.Escape:
                    BeginCancel();
                    break;
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    BeginSnap();
                    break;
            }
        }

        public virtual void KeyUp(Key key)
        {
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    EndSnap();
                    break;
            }
        }


        public virtual void MouseDown(ViewPortLocation vpl, MouseEventArgs e)
        {
            // A press also ends any cancel, so each gesture starts uncanceled.
            this.State.IsDown = true;
            this.State.LastDownPositionVpl = vpl;
            this.EndCancel();
        }

        public virtual void MouseUp(ViewPortLocation vpl, MouseEventArgs e)
        {
            State.IsDown = false;
        }

        public virtual void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            State.LastMovePositionVpl = vpl;
            State.LastMovePosition = vpl.Location.ConvertToPoint();
        }

        public virtual void Redraw()
        {
            // Replaces the whole display state instead of patching it.
            State.DispState = this.GenerateDisplayState();
        }

        protected virtual void AddNewSegment(Segment segment)
        {
            State.AddSegment(segment);
        }

        protected Point SnapToStartIfCloseEnough(Point position)
        {
            return this.SnapToPointIfCloseEnough(position, State.CurrentStartPoint);
        }

        /// <summary>
        /// Returns snappoint when GeometryHelper.PointDistance gives 10 or less. For example, a
        /// distance of 7 snaps, while 12 leaves position unchanged.
        /// </summary>
        protected Point SnapToPointIfCloseEnough(Point position, Point snappoint)
        {
            if (GeometryHelper.PointDistance(ref position, ref snappoint) <= 10.0d)
            {
                position = snappoint;
            }
            return position;
        }

        protected virtual DisplayState GenerateDisplayState()
        {
            // Corners are added before segments; subclasses that restyle corners index into the
            // list in the order AddCorners builds it.
            DisplayState state = new DisplayState();
            AddGeometries(state);
            AddCorners(state);
            AddSegments(state);
            return state;
        }

        protected virtual void AddGeometries(DisplayState state)
        {
            if (State.IsStarted && State.IsClosed)
            {
                // A closed route is also drawn as one filled figure that starts at
                // CurrentStartPoint and follows each segment in order.
                var pathFigure = new PathFigure()
                {
                    IsClosed = true,
                    IsFilled = true,
                    StartPoint = State.CurrentStartPoint
                };
                foreach (var seg in State.Segments)
                {
                    pathFigure.Segments.Add(seg.GenerateSegment());
                }
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                state.Geometries.Add(pathGeometry);
            }
        }

        protected virtual void AddSegments(DisplayState state)
        {
            foreach (var segment in State.Segments)
            {
                state.Segments.Add(new SegLine()
                {
                    Segment = segment,
                    Mode = DisplayModes.Normal
                });
            }
        }

        protected virtual void AddCorners(DisplayState state)
        {
            // Corner 0 is the start marker, and the marker for the end of segment k follows at
            // index k+1; corner selection relies on this numbering.
            if (State.IsStarted)
            {
                state.Corners.Add(new Marker()
                {
                    Mode = DisplayModes.Normal,
                    Style = MarkerStyles.Square,
                    Position = State.CurrentStartPointVpl.Location.ConvertToPoint()
                });
            }
            foreach (var segment in State.Segments)
            {
                // On an open route the last end is where drawing continues, so it is shown as
                // selected.
                if (segment == State.LastSegment && !State.IsClosed)
                {
                    state.Corners.Add(new Marker()
                    {
                        Mode = DisplayModes.Selected,
                        Style = MarkerStyles.Square,
                        Position = segment.EndPoint
                    });
                }
                else
                {
                    state.Corners.Add(new Marker()
                    {
                        Mode = DisplayModes.Normal,
                        Style = MarkerStyles.Square,
                        Position = segment.EndPoint
                    });
                }
            }
        }

        public static bool ModeIsUseableWhenClosed(DrawModes drawModes)
        {
            return !(drawModes == DrawModes.Draw);
        }

        public static bool ModeIsForDrawing(DrawModes drawModes)
        {
            return !(drawModes == DrawModes.Select || drawModes == DrawModes.Delete);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills propertyName with the calling member's name when no name is
            // passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
