using System;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Enums;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Edits a content: its image, video and audio (picked from the project's media), its link
    /// and whether it plays by itself. The changes go into the host's context.
    /// </summary>
    public class VmContentEditor : VmBase
    {
        private TblContent _content;

        public VmContentEditor(TalvevoDb db)
            : base(string.Empty, null)
        {
            Db = db;
        }

        public TalvevoDb Db { get; set; }

        /// <summary>
        /// A content of one medium only; set by the host.
        /// </summary>
        public bool SingleContent { get; set; }

        public TblContent Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Link));
                OnPropertyChanged(nameof(AutoPlay));
            }
        }

        public int ContentId
        {
            set { Content = Db.Set<TblContent>().Find(value); }
        }

        public string Link
        {
            get { return Content?.Link; }
            set
            {
                Content.Link = value;
                OnPropertyChanged();
            }
        }

        public bool AutoPlay
        {
            get { return Content?.AutoPlay == true; }
            set
            {
                Content.AutoPlay = value;
                OnPropertyChanged();
            }
        }

        public VmCommand PickImage { get; private set; }

        public VmCommand PickVideo { get; private set; }

        public VmCommand PickAudio { get; private set; }

        protected override void InitializeCommands()
        {
            PickImage = new VmCommand(Resources.ContentEditorImage, async () => await Pick(EnumContentTypes.Image, media => Content.Image = (TblImage)media), () => Content != null);
            PickVideo = new VmCommand(Resources.ContentEditorVideo, async () => await Pick(EnumContentTypes.Video360, media => Content.Video = (TblVideo360Container)media), () => Content != null);
            PickAudio = new VmCommand(Resources.ContentEditorAudio, async () => await Pick(EnumContentTypes.AudioPoiAzure, media => Content.Audio = (TblAudio)media), () => Content != null);
        }

        /// <summary>
        /// Opens the media picker on the host's context; a cancelled pick keeps the medium.
        /// </summary>
        private Task Pick(EnumContentTypes type, Action<object> take)
        {
            return NavTo("MediaPicker", new VmMediaPickerArgs
            {
                LimitToContentType = type,
                Db = Db,
                FinishedPickingAction = media =>
                {
                    if (media != null)
                    {
                        take(media);
                        OnPropertyChanged(nameof(Content));
                    }
                }
            });
        }
    }
}
