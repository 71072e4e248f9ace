/*
 * Lists the open project's TblLanguage rows, read into this page's context; the view edits those
 * tracked rows directly, so Save is a single SaveChangesAsync and Cancel leaves the database
 * untouched.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// The open project's texts, one column per language; Save writes every change at once.
    /// </summary>
    public class VmTranslate : VmTourManagerBase
    {
        public VmTranslate(object args)
            : base(Resources.TranslateTitle, args)
        {
            var projectId = Ioc.Instance.GetInstance<TourManagerApplication>().CurrentProjectId;
            // Sorted by Description, with Id breaking ties so rows with the same description keep
            // a fixed order.
            Texts = new ObservableCollection<TblLanguage>(Db.Set<TblLanguage>()
                .Where(x => x.ProjectId == projectId).OrderBy(x => x.Description).ThenBy(x => x.Id).ToList());
        }

        public ObservableCollection<TblLanguage> Texts { get; }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        protected override void InitializeCommands()
        {
            Save = new VmCommand(Resources.Save, async () =>
            {
                await Db.SaveChangesAsync();
                await OnNavigateBack();
            });
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }
    }
}
