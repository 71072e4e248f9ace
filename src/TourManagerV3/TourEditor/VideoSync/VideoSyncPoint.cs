using System;
using System.Windows;

namespace TALVEVO.TourManagerV3.TourEditor.VideoSync
{
  /// <summary>
  /// Sync points are ordered by Id alone.
  /// </summary>
  public class VideoSyncPoint : IComparable
  {
    public long Id { get; set; }
    public Point SyncPoint { get; set; }

    #region Implementation of IComparable

    /// <summary>
    /// Vergleicht die aktuelle Instanz mit einem anderen Objekt vom selben Typ, und gibt eine ganze Zahl zurück, die angibt, ob die aktuelle Instanz in der Sortierreihenfolge vor oder nach dem anderen Objekt bzw. in derselben Position auftritt.
    /// </summary>
    /// <returns>
    /// Ein Wert, der die relative Reihenfolge der verglichenen Objekte angibt.Der Rückgabewert hat folgende Bedeutung: Kleiner als 0: Die aktuelle Instanz liegt in der Sortierreihenfolge vor <paramref name="obj"/>.Zero: Diese Instanz tritt in der Sortierreihenfolge in derselben Position wie <paramref name="obj"/> auf.Größer als 0: Diese Instanz tritt in der Sortierreihenfolge nach <paramref name="obj"/> auf.
    /// </returns>
    /// <param name="obj">Ein Objekt, das mit dieser Instanz verglichen werden soll. </param>
    public int CompareTo(object obj)
    {
      var compareTo = obj as VideoSyncPoint;
      // The SyncPoint location plays no part in the order. Two points with the same Id compare as
      // equal.
      return Id.CompareTo(compareTo.Id);
    }

    #endregion

  }
}
