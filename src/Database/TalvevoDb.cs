using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using Exchange.Export;

namespace Database
{
    /// <summary>
    /// The program's database, reached through the connection string named TalvevoDb. A new,
    /// empty database gets the schema first (<see cref="SchemaInitializer"/>).
    /// </summary>
    public class TalvevoDb : DbContext
    {
        static TalvevoDb()
        {
            // This runs once, in the static constructor, so the initializer is registered before
            // any context of this type is used.
            System.Data.Entity.Database.SetInitializer(new SchemaInitializer());
        }

        public TalvevoDb()
            : base("name=TalvevoDb")
        {
        }

        public DbSet<TblProjectGroup> TblProjectGroups { get; set; }

        public DbSet<TblProjectMaster> TblProjectsMasters { get; set; }

        public DbSet<TblProject> TblProjects { get; set; }

        public DbSet<TblCategory> TblCategories { get; set; }

        public DbSet<TblLevel> TblLevel { get; set; }

        public DbSet<TblTour> TblTours { get; set; }

        public DbSet<TblPoi> TblPois { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables are named like their entities.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // ExVector has no table of its own; its properties become columns of each table that
            // holds one.
            modelBuilder.ComplexType<ExVector>();

            // ProjectGroupId may be null, so a master can belong to no group.
            modelBuilder.Entity<TblProjectGroup>()
                .HasMany(g => g.TblProjectMasters).WithOptional().HasForeignKey(m => m.ProjectGroupId);

            // A coordinate is keyed by Id and TourId together. Id is still generated by the
            // database.
            modelBuilder.Entity<TblCoordinates>().HasKey(c => new { c.Id, c.TourId });
            modelBuilder.Entity<TblCoordinates>().Property(c => c.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<TblTour>()
                .HasMany(t => t.TblTourPoints).WithRequired().HasForeignKey(c => c.TourId);

            // The icon position points to a coordinate, so its foreign key has both key parts in
            // key order, Id then TourId. Both parts null means no icon position.
            modelBuilder.Entity<TblTour>()
                .HasOptional(t => t.TourIconPosition).WithMany().HasForeignKey(t => new { t.TourIconPositionId, t.TourIconPositionTourId });

            // Sync points use the same composite key as coordinates.
            modelBuilder.Entity<TblTourSyncPoints>().HasKey(s => new { s.Id, s.TourId });
            modelBuilder.Entity<TblTourSyncPoints>().Property(s => s.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            modelBuilder.Entity<TblTour>()
                .HasMany(t => t.TblTourSyncPoints).WithRequired().HasForeignKey(s => s.TourId);

            modelBuilder.Entity<TblProject>()
                .HasMany(p => p.TblLinks).WithOptional().HasForeignKey(l => l.ProjectId);
        }
    }
}
