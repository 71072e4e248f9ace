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
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        public VmCommand Pick { get; private set; }

        public VmCommand Cancel { get; private set; }

        public override Task InitializeViewModel()
        {
            var projectId = _tma.CurrentProjectId;
            var type = Args.LimitToContentType;
            switch (type)
            {
                case EnumContentTypes.Image:
                    Items = Args.Db.Set<TblImage>().Where(x => x.ProjectId == projectId).ToList()
                        .Select(x => new MediaPickerItem { Media = x, Description = x.Description, ContentType = type }).ToList();
                    break;
                case EnumContentTypes.Overlay:
                    Items = Args.Db.Set<TblOverlay>().Where(x => x.ProjectId == projectId).ToList()
                        .Select(x => new MediaPickerItem { Media = x, Description = x.Description, ContentType = type }).ToList();
                    break;
            }
            return Task.CompletedTask;
        }

        protected override void InitializeCommands()
        {
            Pick = new VmCommand(Resources.Pick, async () => await Finish(SelectedItem.Media), () => SelectedItem != null);
            Cancel = new VmCommand(Resources.Cancel, async () => await Finish(null));
        }

        private async Task Finish(object picked)
        {
            Args.FinishedPickingAction?.Invoke(picked);
            await OnNavigateBack();
        }
    }
}
