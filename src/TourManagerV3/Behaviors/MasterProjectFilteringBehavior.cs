/*
 * Filters project master items for a Telerik text-search control by matching the search text
 * against each item's Name or Commissionnumber, ignoring case. Blank search text returns every
 * project master item. Otherwise the search mode picks substring or prefix matching, and items in
 * the escaped set are dropped from the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;


namespace TALVEVO.TourManagerV3.Behaviors
{
    public class MasterProjectFilteringBehavior : FilteringBehavior
    {

        public override IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // OfType here, and in both branches below, drops any list entries that are not
                // project masters.
                return items.OfType<Database.TblProjectMaster>();
            }

            IEnumerable<object> matchItems = null;
            var searchTextLower = searchText.ToLowerInvariant();
            if (textSearchMode == TextSearchMode.Contains)
            {
                matchItems = items.OfType<Database.TblProjectMaster>().Where(x => x.Name.ToLowerInvariant().Contains(searchTextLower) || x.Commissionnumber.ToLowerInvariant().Contains(searchTextLower));
            }
            else
            {
                matchItems = items.OfType<Database.TblProjectMaster>().Where(x => x.Name.ToLowerInvariant().StartsWith(searchTextLower) || x.Commissionnumber.ToLowerInvariant().StartsWith(searchTextLower));
            }

            // Example: searching "ab" in Contains mode matches a project named "Lab" whatever its
            // Commissionnumber, but it is still removed if escapedItems holds it.
            return matchItems.Where(x => !escapedItems.Contains(x));
        }
    }
}
