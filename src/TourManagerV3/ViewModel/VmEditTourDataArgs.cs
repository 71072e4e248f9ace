using Norrelix.Log.Producer.Logging;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.Enums;
using TALVEVO.TourManagerV3.Helpers;
using TALVEVO.TourManagerV3.View;
using Database;
using Database.Enums;
using System.Data.Entity;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Navigation argument carrying the id of the tour to edit.
    /// </summary>
    public class VmEditTourDataArgs
    {
        public int TourId { get; set; }
    }


}
