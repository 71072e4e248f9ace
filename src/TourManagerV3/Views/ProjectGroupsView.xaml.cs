/*
 * Hosts the project groups window and lets items be dragged onto groups in a Telerik tree view.
 * LoadAction builds the XAML, awaits view model initialization and then attaches drag-over and
 * drop handlers to groupProjectsView. The drag-over handler accepts only top-level tree items as
 * targets and records the hovered group in the drop details payload. The drop handler reads the
 * target group and the dragged item and passes both to the view model's AddToProjectGroup.
 */
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.Models;
using TALVEVO.TourManagerV3.ViewModel;
using System;
using System.Windows;
using Norrelix.Mvvm.Platforms.Wpf.Views;
using Norrelix.Mvvm.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;

namespace TALVEVO.TourManagerV3.Views
{
    /// <summary>
    /// Interaction logic for ProjectGroupsView.xaml
    /// </summary>
    public partial class ProjectGroupsView: NorrelixWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectGroupsView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public ProjectGroupsView(VmBase viewModel)


        {

            // If viewModel is not a VmProjectGroups, base.ViewModel becomes null.
            base.ViewModel = viewModel as VmProjectGroups;
            ViewModelLocator.VmProjectGroups = ViewModel;

            LoadAction = async () =>
            {
                InitializeComponent();
                await ViewModel.InitializeViewModel(true);

                // InitializeComponent creates groupProjectsView, so the handlers can only be
                // attached after it has run.
                DragDropManager.AddDragOverHandler(groupProjectsView, onDragOverGroupProjects);
                DragDropManager.AddDropHandler(groupProjectsView, onDropGroupProjects);
            };






        }

        #region EventHandlers

        private void onDragOverGroupProjects(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            RadTreeViewItem dropTargetItemContainer =
              (e.OriginalSource as FrameworkElement).ParentOfType<RadTreeViewItem>();

            // Level 0 marks a root item, so a drop onto a child item or outside any tree item is
            // refused with no effect.
            if (dropTargetItemContainer == null || dropTargetItemContainer.Level != 0)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            var payD = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;
            // A drag that starts in the tree itself carries no drop details.
            if (payD != null)
            {
                payD.CurrentDraggedOverItem = dropTargetItemContainer.Item;
            }
            e.Handled = true;
        }

        private void onDropGroupProjects(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") == null)
            {
                return;
            }

            // A drop where the drag-over handler set no effect, such as onto a child item, adds
            // nothing.
            if (e.Effects != DragDropEffects.None)
            {
                RadTreeViewItem dropTargetItemContainer =
                      (e.OriginalSource as FrameworkElement).ParentOfType<RadTreeViewItem>();

                var payD = DragDropPayloadManager.GetDataFromObject(e.Data, "DropDetails") as DropIndicationDetails;
                // The group comes from the tree item under the pointer, the same root item the
                // drag-over handler accepted.
                ProjectGroupModel grp = dropTargetItemContainer.Item as ProjectGroupModel;
                ProjectGroupItem pitem = payD.CurrentDraggedItem as ProjectGroupItem;
                ViewModel.AddToProjectGroup(grp, pitem);
            }
        }


        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets possible typed viewmodel
        /// </summary>
        public VmProjectGroups ViewModel
        {
            get { return (VmProjectGroups)base.ViewModel; }
            set { base.ViewModel = value; }
        }


        #endregion


    }
}
