/*
 * Defines an argument holder with only a TourId, shaped like the category and level editors'
 * argument classes.
 */
using Norrelix.Log.Producer;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.Enums;
using TALVEVO.TourManagerV3.Helpers;
using Database;
using Database.Enums;
using System.Data.Entity;

namespace TALVEVO.TourManagerV3.ViewModel
{
    public class VmEditTourDataArgs
    {
        public int TourId { get; set; }
    }


}
