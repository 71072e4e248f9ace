/*
 * Hosts a VmJumpToTourAction view model in a WPF user control and keeps it in step with the host's
 * dependency properties. The tour id, the action entity and its id, the list of selectable tours
 * and the database context are each forwarded to the view model by their change callbacks. The
 * action entity is synchronised in both directions, because a PropertyChanged handler copies the
 * view model's JumpToTourAction back into the dependency property. The view model starts without a
 * database, and the XAML is built only after InitializeViewModel completes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Norrelix.Log.Producer;
using Database;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.UserControls
{
    /// <summary>
    /// Interaction logic for JumpToTourActionEditor.xaml
    /// </summary>
    public partial class JumpToTourActionEditor : NorrelixUserControl
    {
        #region DependencyProperties
        public static DependencyProperty TourIdProperty = DependencyProperty.Register(
            "TourId", typeof(int), typeof(JumpToTourActionEditor), new PropertyMetadata {PropertyChangedCallback = TourIdPropertyChanged});

        public int TourId
        {
            get { return (int)GetValue(TourIdProperty); }
            set { SetValue(TourIdProperty, value); }
        }

        /// <summary>
        /// There is no zero check here, so unlike JumpToTourActionId, a change back to 0 is
        /// forwarded to the view model.
        /// </summary>
        private static void TourIdPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            ((JumpToTourActionEditor)sender).ViewModel.TourId = (int)args.NewValue;
        }

        public static DependencyProperty JumpToTourActionProperty = DependencyProperty.Register(
            "JumpToTourAction", typeof(TblJumpToTourActionSet), typeof(JumpToTourActionEditor), new PropertyMetadata {PropertyChangedCallback = JumpToTourActionPropertyChanged});

        public TblJumpToTourActionSet JumpToTourAction
        {
            get { return (TblJumpToTourActionSet)GetValue(JumpToTourActionProperty); }
            set { SetValue(JumpToTourActionProperty, value); }
        }

        public int JumpToTourActionId
        {
            get { return (int)GetValue(JumpToTourActionIdProperty); }
            set { SetValue(JumpToTourActionIdProperty, value); }
        }

        /// <summary>
        /// Null is forwarded as well, so clearing the property also clears the view model's action.
        /// When the change came from ViewModel_PropertyChanged, this hands the view model the
        /// object it already holds.
        /// </summary>
        private static void JumpToTourActionPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            ((JumpToTourActionEditor)sender).ViewModel.JumpToTourAction =
                (TblJumpToTourActionSet)args.NewValue;
        }

        public static DependencyProperty JumpToTourActionIdProperty = DependencyProperty.Register(
            "JumpToTourActionId", typeof(int), typeof(JumpToTourActionEditor), new PropertyMetadata {PropertyChangedCallback = JumpToTourActionIdPropertyChanged});

        private static void JumpToTourActionIdPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            // 0 is the int default and means no action. A change back to 0 is not forwarded,
            // leaving the view model with its previous id.
            if ((int) args.NewValue == 0)
                return;
            ((JumpToTourActionEditor)sender).ViewModel.JumpToTourActionId = (int)args.NewValue;
        }

        public static DependencyProperty AvailableToursProperty = DependencyProperty.Register(
            "AvailableTours", typeof(List<TblTour>), typeof(JumpToTourActionEditor), new PropertyMetadata {PropertyChangedCallback = AvailableToursPropertyChanged});

        public List<TblTour> AvailableTours
        {
            get { return (List<TblTour>)GetValue(AvailableToursProperty); }
            set { SetValue(AvailableToursProperty, value); }
        }

        private static void AvailableToursPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            ((JumpToTourActionEditor)sender).ViewModel.AvailableTours =
                (List<TblTour>)args.NewValue;
        }

        #endregion

        public JumpToTourActionEditor()
        {
            // Created with null. The database context arrives later through DbContextChanged,
            // which assigns ViewModel.Db.
            ViewModel = new VmJumpToTourAction(null);
            // Subscribed in the constructor, before the host can set any dependency property. This
            // way, view model changes to JumpToTourAction are reflected back to the host from the
            // start.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            LoadAction = async () =>
            {
                // InitializeComponent follows the awaited initialisation, so the XAML binds
                // against a view model that has completed InitializeViewModel.
                await ViewModel.InitializeViewModel();
                InitializeComponent();
            };
        }

        #region DbContext
        public static DependencyProperty DbContextProperty = DependencyProperty.Register(
            "DbContext", typeof(TalvevoDb), typeof(JumpToTourActionEditor), new PropertyMetadata { PropertyChangedCallback = DbContextChanged });

        private static void DbContextChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            ((JumpToTourActionEditor)sender).ViewModel.Db = (TalvevoDb)args.NewValue;
        }

        public TalvevoDb DbContext
        {
            get { return (TalvevoDb)GetValue(DbContextProperty); }
            set { SetValue(DbContextProperty, value); }
        }
        #endregion

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only JumpToTourAction is mirrored back. Other view model changes, including
            // JumpToTourActionId, do not update the control's properties. Writing the dependency
            // property raises JumpToTourActionPropertyChanged when the value differs, which
            // assigns the same object to the view model again.
            if (e.PropertyName == "JumpToTourAction")
            {
                JumpToTourAction = ViewModel.JumpToTourAction;
            }  
        }

        #region Properties
        public new VmJumpToTourAction ViewModel
        {
            get { return (VmJumpToTourAction)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        #endregion
    }
}
