/*
 * Sorts any IList in place, ascending, by bubble sort; each pass moves the largest remaining item
 * to the end.
 */
namespace Component.BibleManager.Data {
    using System;
    using System.Collections.Generic;

    public static class ListExtension {
        public static void BubbleSort<T>(this IList<T> o) {
            for (int i = (o.Count - 1); i >= 0; i--) {
                for (int j = 1; j <= i; j++) {
                    T objA = o[j - 1];
                    T objB = o[j];
                    // Elements must implement non-generic IComparable or the cast throws.
                    if (((IComparable)objA).CompareTo(objB) > 0) {
                        o.Remove(objA);
                        o.Insert(j, objA);
                    }
                }
            }
        }
    }
}
