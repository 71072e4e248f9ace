/*
 * Contract for an element with a settable integer Id, a live flag and a text Description.
 */
using System;

namespace TALVEVO.TourManagerV3.Models
{
   public interface SimpleElementModel
    {
        int Id { set; get; }

        bool IsLive { set; get; }

        String Description { set; get; }

    }
}
