using Database;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Base of the program's view models: each has its own database context, ready in the
    /// constructor and disposed with the view model, so a page's unsaved changes go with it.
    /// </summary>
    public abstract class VmTourManagerBase : VmBase
    {
        protected VmTourManagerBase(string title, object args)
            : base(title, args)
        {
            Db = new TalvevoDb();
        }

        protected TalvevoDb Db { get; }

        public override void Dispose()
        {
            Db.Dispose();
            base.Dispose();
        }
    }
}
