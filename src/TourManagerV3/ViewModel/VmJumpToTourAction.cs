/*
 * Holds one jump-to-tour action, looked up by id in the context the host sets, and keeps the
 * Millisecond and ZoomLevel inputs in step with it both ways. Setting the action copies its values
 * into the inputs once they exist. A change to an input copies its value into the action, and for
 * Millisecond only when the value is valid (0 or more). Choosing a tour while there is no action
 * creates one from the current input values. That new action is not added to the context here.
 */
using System.Collections.Generic;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Edits a jump into a tour: the tour, the millisecond of the tour and the map's zoom level.
    /// Choosing a tour where there is no action yet creates one.
    /// </summary>
    public class VmJumpToTourAction : VmBase
    {
        private TblJumpToTourActionSet _jumpToTourAction;
        private List<TblTour> _availableTours = new List<TblTour>();

        public VmJumpToTourAction(object args)
            : base(string.Empty, args)
        {
        }

        public TalvevoDb Db { get; set; }

        /// <summary>
        /// The tour the action belongs to; set by the host.
        /// </summary>
        public int TourId { get; set; }

        public List<TblTour> AvailableTours
        {
            get { return _availableTours; }
            set
            {
                _availableTours = value;
                OnPropertyChanged();
            }
        }

        public TblJumpToTourActionSet JumpToTourAction
        {
            get { return _jumpToTourAction; }
            set
            {
                _jumpToTourAction = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Tour));
                // Before InitializeInputs runs, Millisecond is null and nothing is copied. The
                // inputs then take their start values from the action.
                if (value != null && Millisecond != null)
                {
                    Millisecond.Val = value.Millisecond;
                    ZoomLevel.Val = value.ZoomLevel;
                }
            }
        }

        public int JumpToTourActionId
        {
            // Db must be set first. Find returns null for an unknown id, which clears the action.
            set { JumpToTourAction = Db.Set<TblJumpToTourActionSet>().Find(value); }
        }

        public TblTour Tour
        {
            get { return JumpToTourAction?.Tour; }
            set
            {
                if (JumpToTourAction == null)
                {
                    // An invalid time is stored as 0, e.g. an input of -5 gives a new action with
                    // Millisecond 0. Zoom is 0 if the inputs are not built yet.
                    JumpToTourAction = new TblJumpToTourActionSet { Millisecond = Millisecond?.IsValid == true ? Millisecond.Val : 0, ZoomLevel = ZoomLevel?.Val ?? 0 };
                }
                JumpToTourAction.Tour = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(JumpToTourAction));
            }
        }

        public VmInput<int> Millisecond { get; private set; }

        public VmInput<double> ZoomLevel { get; private set; }

        protected override void InitializeInputs()
        {
            // 0 is a valid time, and only negative values fail.
            Millisecond = new VmInput<int>(Resources.JumpToTourActionEditorMillisecond, ms => ms >= 0, Resources.JumpToTourActionEditorMillisecondMustBePositive)
            {
                Val = JumpToTourAction?.Millisecond ?? 0
            };
            // Every zoom value is accepted.
            ZoomLevel = new VmInput<double>(Resources.JumpToTourActionEditorZoomLevel, zoom => true)
            {
                Val = JumpToTourAction?.ZoomLevel ?? 0
            };
            // Only a valid time reaches the action.
            Millisecond.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Millisecond.Val) && Millisecond.IsValid && JumpToTourAction != null)
                {
                    JumpToTourAction.Millisecond = Millisecond.Val;
                }
            };
            ZoomLevel.PropertyChanged += (sender, e) =>
            {
                // Zoom changes reach the action without a check, as long as an action exists.
                if (e.PropertyName == nameof(ZoomLevel.Val) && JumpToTourAction != null)
                {
                    JumpToTourAction.ZoomLevel = ZoomLevel.Val;
                }
            };
        }
    }
}
