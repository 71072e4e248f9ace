using System.ComponentModel.DataAnnotations.Schema;
using Database.Enums;

namespace Database
{
    /// <summary>
    /// One text in every language: one column per language code, named with its first letter
    /// upper-cased.
    /// </summary>
    public class TblLanguage
    {
        public int Id { get; set; }

        public EnumLanguageContentType ContentType { get; set; }

        /// <summary>
        /// The text's key, e.g. CATEGORY_HEADER.
        /// </summary>
        public string Description { get; set; }

        public int? ProjectId { get; set; }

        [ForeignKey(nameof(ProjectId))]
        public virtual TblProject TblProject { get; set; }

        /// <summary>
        /// Each language column is named after a language code with its first letter upper-cased,
        /// e.g. "de" gives De. The edit pages bind their text inputs to the column named this way
        /// from the project's default language, so every code a project may use needs a matching
        /// column.
        /// </summary>
        public string Ar { get; set; }
        public string De { get; set; }
        public string En { get; set; }
        public string Es { get; set; }
        public string Fr { get; set; }
        public string It { get; set; }
        public string Pt { get; set; }
        public string Tr { get; set; }
        public string Zh { get; set; }
    }

    public class TblImage
    {
        public int Id { get; set; }

        public int? ProjectId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The address of the image in its high resolution.
        /// </summary>
        public string ImageHigh { get; set; }
    }

    public class TblOverlay
    {
        public int Id { get; set; }

        public int? ProjectId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The address format of the overlay's map tiles.
        /// </summary>
        public string OverlayUri { get; set; }
    }

    public class TblCategory
    {
        public int Id { get; set; }

        public int ProjectId { get; set; }

        public string Description { get; set; }

        public bool IsDeactived { get; set; }

        /// <summary>
        /// The edit pages and the main page list categories by this value, ascending.
        /// </summary>
        public int SortIndex { get; set; }

        public int? HeaderTextId { get; set; }

        public virtual TblLanguage HeaderText { get; set; }

        public int? DetailTextId { get; set; }

        public virtual TblLanguage DetailText { get; set; }

        public int? ImageId { get; set; }

        public virtual TblImage Image { get; set; }
    }

    public class TblLevel
    {
        public int Id { get; set; }

        public int ProjectId { get; set; }

        public string Description { get; set; }

        public bool IsDeactived { get; set; }

        /// <summary>
        /// Levels are listed by this value, ascending, like categories.
        /// </summary>
        public int SortIndex { get; set; }

        public int? HeaderTextId { get; set; }

        public virtual TblLanguage HeaderText { get; set; }

        /// <summary>
        /// When a level is chosen, the editors pass its overlay's OverlayUri to the map editor.
        /// With no overlay, the map editor gets null.
        /// </summary>
        public int? OverlayId { get; set; }

        public virtual TblOverlay Overlay { get; set; }
    }

    public class TblLink
    {
        public int Id { get; set; }

        /// <summary>
        /// TalvevoDb maps TblProject.TblLinks to this key as an optional relation, so a link may
        /// belong to no project.
        /// </summary>
        public int? ProjectId { get; set; }

        public string Name { get; set; }

        public string Glyphicon { get; set; }

        public EnumLinkBehavior LinkBehavior { get; set; }

        public EnumLinkTypes LinkType { get; set; }

        public int? LinkId { get; set; }

        public virtual TblLanguage Link { get; set; }

        public int? TitleId { get; set; }

        public virtual TblLanguage Title { get; set; }

        public int? ImageId { get; set; }

        public virtual TblImage Image { get; set; }
    }
}
