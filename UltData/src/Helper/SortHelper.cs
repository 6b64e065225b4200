/*
 * Binary-search helpers that find where a DiskFolder should be inserted to keep a list ordered.
 * The order is either ascending by the first ten characters of the name or descending by Count.
 * The truncating accessors that the name order relies on are here too. FolderNameSort delegates to
 * BinarySearchName with a shared ascending FolderNameComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltData.Model.iCloud;

namespace UltData.Helper
{
    public static class SortHelper
    {
        /// <summary>
        /// Returns 0 for a null or empty list, so the first item goes at the front.
        /// </summary>
        public static int FolderNameSort(this IList<DiskFolder> array, DiskFolder item)
        {
            if (array == null || array.Count == 0)
            {
                return 0;
            }
            return BinarySearchName(array, item, _folderSort);
        }
        /// <summary>
        /// Returns the slot after a matching element, or the insertion point when there is no
        /// match. For names a, c, e and value d: mid 1 (c &lt; d) sets low to 2, mid 2 (e &gt; d)
        /// sets high to 1, result 2. For value c, the match at index 1 gives 2. With duplicates,
        /// the slot follows whichever equal element is hit first.
        /// </summary>
        public static int BinarySearchName<T>(IList<T> array, T value, IComparer<T> comparer)
        {
            var low = 0;
            var high = array.Count - 1;

            while (low <= high)
            {
                var mid = low + (high - low) / 2;

                var vCompare = comparer.Compare(array[mid], value);
                if (vCompare == 0) //array[mid] == value
                    return mid + 1;

                if (vCompare < 0)
                    low = mid + 1;
                else // array[mid] > value
                    high = mid - 1;
            }

            return low;
        }
        /// <summary>
        /// Same search for a list kept in descending Count order. For counts 9, 5, 2 and target 4:
        /// mid 1 (5 &gt; 4) sets low to 2, mid 2 (2 &lt; 4) sets high to 1, result 2, which places
        /// it between 5 and 2.
        /// </summary>
        public static int FolderCountSort(this IList<DiskFolder> array, DiskFolder target)
        {
            if (array == null || array.Count == 0)
            {
                return 0;
            }
            var low = 0;
            var high = array.Count - 1;

            while (low <= high)
            {
                var mid = low + (high - low) / 2; // 防止 (low + high) 溢出

                if (array[mid].Count == target.Count)
                    return mid + 1;

                if (array[mid].Count > target.Count)
                    low = mid + 1;
                else
                    high = mid - 1;
            }

            return low;
        }
        public static string GetFileName(this DiskBase item)
        {
            if (item == null || item.FileName == null) return null;
            // Names longer than 10 characters are cut to their first 10, so sorting treats
            // "ProjectAlphaX" and "ProjectAlphaY" as equal.
            return item.FileName.Length <= 10 ? item.FileName : item.FileName.Substring(0, 10);
        }

        public static string GetFileExtension(this DiskBase item)
        {
            if (item == null || item.Extension == null) return null;
            var name = item.Extension;
            // Extensions are cut to at most six characters.
            return name.Length <= 6 ? name : name.Substring(0, 6);
        }
        static readonly FolderNameComparer _folderSort = new FolderNameComparer() { SortDirection = 1 };
    }

    public class FolderNameComparer : IComparer<DiskFolder>
    {
        public int SortDirection { get; set; }

        /// <summary>
        /// Null folders sort before all others when SortDirection is positive. A negative direction
        /// reverses both the null placement and the case-insensitive name order.
        /// </summary>
        public int Compare(DiskFolder x, DiskFolder y)
        {
            if (x == null && y == null) return 0;
            if (x == null) return SortDirection * -1;
            if (y == null) return SortDirection;
            return SortDirection * string.Compare(x.GetFileName(), y.GetFileName(), true);
        }
    }
}
