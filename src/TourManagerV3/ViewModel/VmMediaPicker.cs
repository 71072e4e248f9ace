/*
 * Lets the user choose one medium of a given content type from the open project and returns it to
 * whoever opened the picker. InitializeViewModel reads the project's rows of the matching table
 * through the caller's context and wraps each in a MediaPickerItem. Selecting an item enables
 * Pick, which passes the wrapped entity to the caller's callback; Cancel passes null, and both
 * then navigate back. The page creates no context of its own, so the listed entities stay tracked
 * by the caller's.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Enums;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// A medium the picker offers: the entity, read through the caller's context, with its
    /// description and content type.
    /// </summary>
    public class MediaPickerItem
    {
        /// <summary>
        /// The entity itself, typed as object because it may come from any of four tables; Pick
        /// hands this instance on unchanged.
        /// </summary>
        public object Media { get; set; }

        public string Description { get; set; }

        public EnumContentTypes ContentType { get; set; }
    }

    /// <summary>
    /// Lists the open project's media of one content type; Pick hands the chosen entity to the
    /// caller, Cancel hands null.
    /// </summary>
    public class VmMediaPicker : VmBase
    {
        private readonly TourManagerApplication _tma;
        /// <summary>
        /// Starts empty, so a content type with no case in InitializeViewModel shows an empty list
        /// rather than null.
        /// </summary>
        private IList<MediaPickerItem> _items = new List<MediaPickerItem>();
        private MediaPickerItem _selectedItem;

        public VmMediaPicker(object args)
            : base(Resources.Pick, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
        }

        public new VmMediaPickerArgs Args => (VmMediaPickerArgs)base.Args;

        public IList<MediaPickerItem> Items
        {
            get { return _items; }
            private set
            {
                _items = value;
                OnPropertyChanged();
            }
        }

        public MediaPickerItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged();
                // Makes Pick re-check its condition, which depends on there being a selection.
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        public VmCommand Pick { get; private set; }

        public VmCommand Cancel { get; private set; }

        public override Task InitializeViewModel()
        {
            var projectId = _tma.CurrentProjectId;
            // Only Image, Overlay, Video360 and AudioPoiAzure have a table here; any other value
            // leaves Items as it was.
            switch (Args.LimitToContentType)
            {
                case EnumContentTypes.Image:
                    Items = ToItems(Args.Db.Set<TblImage>().Where(x => x.ProjectId == projectId).ToList(), x => x.Description);
                    break;
                case EnumContentTypes.Overlay:
                    Items = ToItems(Args.Db.Set<TblOverlay>().Where(x => x.ProjectId == projectId).ToList(), x => x.Description);
                    break;
                case EnumContentTypes.Video360:
                    Items = ToItems(Args.Db.Set<TblVideo360Container>().Where(x => x.ProjectId == projectId).ToList(), x => x.Title);
                    break;
                case EnumContentTypes.AudioPoiAzure:
                    Items = ToItems(Args.Db.Set<TblAudio>().Where(x => x.ProjectId == projectId).ToList(), x => x.Description);
                    break;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Wraps each entity with the text that description picks from it, and marks every item
        /// with the requested type; three TblImage rows become three items marked Image.
        /// </summary>
        private IList<MediaPickerItem> ToItems<T>(IEnumerable<T> media, System.Func<T, string> description)
        {
            return media.Select(x => new MediaPickerItem { Media = x, Description = description(x), ContentType = Args.LimitToContentType }).ToList();
        }

        protected override void InitializeCommands()
        {
            // SelectedItem.Media is read only when Pick runs, which its condition allows only with
            // a selection.
            Pick = new VmCommand(Resources.Pick, async () => await Finish(SelectedItem.Media), () => SelectedItem != null);
            Cancel = new VmCommand(Resources.Cancel, async () => await Finish(null));
        }

        private async Task Finish(object picked)
        {
            // The callback runs before the navigation back starts; with no callback set, the
            // result goes nowhere.
            Args.FinishedPickingAction?.Invoke(picked);
            await OnNavigateBack();
        }
    }
}
