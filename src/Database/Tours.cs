using System.Collections.Generic;
using Database.Enums;
using Exchange.Export;

namespace Database
{
    public class TblTour
    {
        public int Id { get; set; }

        public int ProjectId { get; set; }

        public string Description { get; set; }

        public bool IsCircularCourse { get; set; }

        /// <summary>
        /// The route as path markup ("F1 M lon,lat C ..."), in longitude/latitude.
        /// </summary>
        public string TourData { get; set; }

        /// <summary>
        /// The route's colour as "R,G,B".
        /// </summary>
        public string Color { get; set; }

        public int TourWidth { get; set; }

        public int? HeaderTextId { get; set; }

        public virtual TblLanguage HeaderText { get; set; }

        public int? DetailTextId { get; set; }

        public virtual TblLanguage DetailText { get; set; }

        public int? LevelId { get; set; }

        public virtual TblLevel Level { get; set; }

        public int? CategoryId { get; set; }

        public virtual TblCategory Category { get; set; }

        public int? ImageMapVideoId { get; set; }

        public virtual TblImage ImageMapVideo { get; set; }

        /// <summary>
        /// The route point the tour's icon stands on.
        /// </summary>
        public int? TourIconPositionId { get; set; }

        public int? TourIconPositionTourId { get; set; }

        public virtual TblCoordinates TourIconPosition { get; set; }

        public int? TblVideo360ContainerId { get; set; }

        public virtual TblVideo360Container TblVideo360Container { get; set; }

        /// <summary>
        /// The route, in order.
        /// </summary>
        public virtual ICollection<TblCoordinates> TblTourPoints { get; set; } = new List<TblCoordinates>();

        public virtual ICollection<TblTourSyncPoints> TblTourSyncPoints { get; set; } = new List<TblTourSyncPoints>();
    }

    /// <summary>
    /// A point of interest.
    /// </summary>
    public class TblPoi
    {
        public int Id { get; set; }

        public int ProjectId { get; set; }

        public string Description { get; set; }

        public ExVector Coordinates { get; set; } = new ExVector();

        public int? ImageMapVideoId { get; set; }

        public virtual TblImage ImageMapVideo { get; set; }

        public int? HeaderTextId { get; set; }

        public virtual TblLanguage HeaderText { get; set; }

        public int? DetailTextId { get; set; }

        public virtual TblLanguage DetailText { get; set; }

        public int? LevelId { get; set; }

        public virtual TblLevel Level { get; set; }

        public int? ContentId { get; set; }

        public virtual TblContent Content { get; set; }

        public int? JumpToTourActionId { get; set; }

        public virtual TblJumpToTourActionSet JumpToTourAction { get; set; }
    }

    /// <summary>
    /// What a POI shows: an image, a video, an audio and a link.
    /// </summary>
    public class TblContent
    {
        public int Id { get; set; }

        public int? ImageId { get; set; }

        public virtual TblImage Image { get; set; }

        public int? VideoId { get; set; }

        public virtual TblVideo360Container Video { get; set; }

        public int? AudioId { get; set; }

        public virtual TblAudio Audio { get; set; }

        public string Link { get; set; }

        public bool AutoPlay { get; set; }
    }

    public class TblAudio
    {
        public int Id { get; set; }

        public int? ProjectId { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Jumps from a POI into a tour: at the tour's millisecond, with the map at the zoom level.
    /// </summary>
    public class TblJumpToTourActionSet
    {
        public int Id { get; set; }

        public int? TourId { get; set; }

        public virtual TblTour Tour { get; set; }

        public int Millisecond { get; set; }

        public double ZoomLevel { get; set; }
    }

    /// <summary>
    /// A point of a tour's route. The tour's id is part of the key, so a point taken out of the
    /// tour's list is deleted.
    /// </summary>
    public class TblCoordinates
    {
        public int Id { get; set; }

        public int TourId { get; set; }

        public ExVector Vector { get; set; } = new ExVector();
    }

    /// <summary>
    /// Pins a video time to a route position. The tour's id is part of the key, so a sync point
    /// taken out of the tour's list is deleted.
    /// </summary>
    public class TblTourSyncPoints
    {
        public int Id { get; set; }

        public int TourId { get; set; }

        public int TimeId { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class TblVideo360Container
    {
        public int Id { get; set; }

        public int? ProjectId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int VideoLength { get; set; }

        public int? VideoLowId { get; set; }

        public virtual TblVideo VideoLow { get; set; }
    }

    public class TblVideo
    {
        public int Id { get; set; }

        public EnumContentState ContentState { get; set; }

        /// <summary>
        /// Names the asset in the media store.
        /// </summary>
        public string Tag { get; set; }

        public EnumVideoType VideoType { get; set; }

        public string OriginalName { get; set; }
    }
}
