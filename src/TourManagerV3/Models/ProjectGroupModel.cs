using System.Collections.ObjectModel;

namespace TALVEVO.TourManagerV3.Models
{
    /// <summary>
    /// A project group with the project masters in it, as the project groups page shows it.
    /// </summary>
    public class ProjectGroupModel
    {
        public int Id { get; set; }

        public string GroupName { get; set; }

        public ObservableCollection<ProjectGroupItem> Items { get; set; }
    }

    /// <summary>
    /// A project master as the project groups page shows it.
    /// </summary>
    public class ProjectGroupItem
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
