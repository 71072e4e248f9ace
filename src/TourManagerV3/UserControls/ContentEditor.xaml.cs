/*
 * Wraps a VmContentEditor view model in a WPF user control. Each dependency property the host sets
 * (content entity, content id, database context, single-content flag) is copied into the matching
 * view model property by its change callback. The view model is created in the constructor. The
 * XAML is built by LoadAction only once InitializeViewModel has completed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Norrelix.Log.Producer;
using Database;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.ViewModel;

namespace TALVEVO.TourManagerV3.UserControls
{
    /// <summary>
    /// Interaction logic for ContentEditor.xaml
    /// </summary>
    public partial class ContentEditor : NorrelixUserControl
    {
        #region Dependency properties
        /// <summary>
        /// Null values are not forwarded, so clearing TblContent leaves the view model holding the
        /// previous entity.
        /// </summary>
        public static DependencyProperty TblContentProperty = DependencyProperty.Register(
            "TblContent", typeof(TblContent), typeof(ContentEditor), new PropertyMetadata{PropertyChangedCallback = TblContentPropertyChanged});

        private static void TblContentPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            ((ContentEditor)sender).ViewModel.Content = (TblContent)args.NewValue;
        }

        public TblContent TblContent
        {
            get { return (TblContent)GetValue(TblContentProperty); }
            set { SetValue(TblContentProperty, value); }
        }

        /// <summary>
        /// The registered name is ContentId, which matches the wrapper property below rather than
        /// the field name.
        /// </summary>
        public static DependencyProperty TblContentIdProperty = DependencyProperty.Register(
            "ContentId", typeof(int), typeof(ContentEditor), new PropertyMetadata{PropertyChangedCallback = TblContentIdPropertyChanged});

        private static void TblContentIdPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            // 0 is the int default and is treated as no id. A change back to 0 is not pushed, so
            // the view model keeps its last ContentId.
            if ((int) args.NewValue == 0)
                return;
            ((ContentEditor)sender).ViewModel.ContentId = (int)args.NewValue;
        }

        public int ContentId
        {
            get { return (int)GetValue(TblContentIdProperty); }
            set { SetValue(TblContentIdProperty, value); }
        }

        public static DependencyProperty DbContextProperty = DependencyProperty.Register(
            "DbContext", typeof(TalvevoDb), typeof(ContentEditor), new PropertyMetadata { PropertyChangedCallback = DbContextChanged });

        private static void DbContextChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            ((ContentEditor)sender).ViewModel.Db = (TalvevoDb)args.NewValue;
        }

        public TalvevoDb DbContext
        { 
            get { return (TalvevoDb)GetValue(DbContextProperty); }
            set { SetValue(DbContextProperty, value); }
        }

        public static DependencyProperty SingleContentProperty = DependencyProperty.Register(
            "SingleContent", typeof(bool), typeof(ContentEditor), new PropertyMetadata { PropertyChangedCallback = SingleContentPropertyChanged });

        private static void SingleContentPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
                return;
            ((ContentEditor)sender).ViewModel.SingleContent = (bool)args.NewValue;
        }

        public bool SingleContent
        {
            get { return (bool)GetValue(SingleContentProperty); }
            set { SetValue(SingleContentProperty, value); }
        }
#endregion


        public ContentEditor()
        {
            // DbContext has not been set when the constructor runs, so this passes its default
            // null. The real context reaches the view model later, when DbContextChanged assigns
            // ViewModel.Db.
            ViewModel = new VmContentEditor(DbContext) { Navigator = Ioc.Instance.GetNavigator() };
            LoadAction = async () =>
            {
                // InitializeComponent runs after the awaited call, so the XAML bindings are
                // created against a view model that has completed InitializeViewModel.
                await ViewModel.InitializeViewModel();
                InitializeComponent();
            };
        }


        #region Properties
        /// <summary>
        /// Hides the base ViewModel with a typed one. The getter casts, so it throws if anything
        /// other than a VmContentEditor is stored in the base property.
        /// </summary>
        public new VmContentEditor ViewModel
        {
            get { return (VmContentEditor)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        #endregion
    }
}
