/*
 * Generic holder that pairs a text Description with a wrapped value of type T. It raises
 * PropertyChanged on every set, so bound lists can show and track each entry.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Database.Annotations;

namespace TALVEVO.TourManagerV3.Helpers
{
    /// <summary>
    /// To be used when lists of strings are required.
    /// This fakes a string with a notifiable element
    /// </summary>
    public class StringWrapper<T> : INotifyPropertyChanged
    {

        private string _description;
        public string Description
        {
            get { return _description; }

            set
            {
                _description = value;
                // Raised even when the new value equals the old one. CallerMemberName supplies
                // "Description" as the property name.
                OnPropertyChanged();
            }
        }

        private T _wrappedElement;
        public T WrappedElement
        {
            get { return _wrappedElement; }
            set
            {
                _wrappedElement = value;
                // CallerMemberName fills in "WrappedElement" here.
                OnPropertyChanged();
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;


        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising the event when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
