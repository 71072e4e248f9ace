/*
 * Holds a video's title, description, original name and length for binding, and raises
 * PropertyChanged for those four only when a setter receives a different value. Tag and Type are
 * plain properties and raise no notification.
 */
using TALVEVO.TourManagerV3.Annotations;

namespace TALVEVO.TourManagerV3.UserControls.Video
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class VideoInformation : INotifyPropertyChanged
    {
        private string _description;

        private int _length;

        private string _originalName;

        private string _title;

        public string OriginalName
        {
            get
            {
                return this._originalName;
            }

            set
            {
                // Setting an equal value returns early, so bindings get no redundant
                // notifications; for strings, the comparison is by value.
                if (value == this._originalName)
                {
                    return;
                }

                this._originalName = value;
                this.OnPropertyChanged();
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }

            set
            {
                if (value == this._description)
                {
                    return;
                }

                this._description = value;
                this.OnPropertyChanged();
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }

            set
            {
                if (value == this._title)
                {
                    return;
                }

                this._title = value;
                this.OnPropertyChanged();
            }
        }

        public int Length
        {
            get
            {
                return this._length;
            }

            set
            {
                if (value == this._length)
                {
                    return;
                }

                this._length = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Changes made to Tag or Type after binding are not reported to the UI.
        /// </summary>
        public string Tag { get; set; }

        public Database.Enums.EnumVideoType Type { get; set; }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so the setters call this
        /// without arguments.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
