/*
 * Compares DateTime values in ascending or descending order, for sorting routines that take an
 * IComparer<DateTime>.
 */
namespace Pelbevio.InTouch.XForms.Utils.Comparer
{
    using System;
    using System.Collections.Generic;

    public sealed class DateTimeComparer : IComparer<DateTime>
    {
        public DateTimeComparer(bool sortAscending)
        {
           SortAscending = sortAscending;
        }

        public bool SortAscending { get; set; }

        public int Compare(DateTime x, DateTime y)
        {
            // Descending order swaps the arguments, so the later date comes first.
            if (!SortAscending)
            {
                return DateTime.Compare(y, x);
            }

            return DateTime.Compare(x, y);
        }
    }
}
