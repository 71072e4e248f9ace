using System.Collections.Generic;

namespace Database
{
    public class TblProjectGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public virtual ICollection<TblProjectMaster> TblProjectMasters { get; set; } = new List<TblProjectMaster>();
    }

    /// <summary>
    /// A customer's project; its projects (TblProject) are the editable versions of it.
    /// </summary>
    public class TblProjectMaster
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Commissionnumber { get; set; }

        public string Description { get; set; }

        public int? ProjectGroupId { get; set; }

        public bool AdvertisementAvailable { get; set; }

        public string AdvertisementUserName { get; set; }

        /// <summary>
        /// The MD5 hash of the password.
        /// </summary>
        public string AdvertisementPassword { get; set; }

        public virtual ICollection<TblProject> TblProjects { get; set; } = new List<TblProject>();
    }

    public class TblProject
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int ProjectMasterId { get; set; }

        public virtual TblProjectMaster ProjectMaster { get; set; }

        /// <summary>
        /// The language code (e.g. "de") whose TblLanguage column the editors write.
        /// </summary>
        public string DefaultTourManagerLanguage { get; set; }

        public bool IsLockedForEditing { get; set; }

        /// <summary>
        /// The name of the machine that holds the edit lock.
        /// </summary>
        public string IsLockedByUserName { get; set; }

        public virtual ICollection<TblLink> TblLinks { get; set; } = new List<TblLink>();
    }
}
