/*
 * Set-like helpers for string collections: an item is added only when the target's Contains
 * reports it absent, and removed only when Contains reports it present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.DataSharing.Facade
{
    public static class MyExtensions
    {
        public static void SafeAdd(this ICollection<string> target, IEnumerable<string> collection)
        {
            if (collection == null) { throw new ArgumentNullException("collection"); }

            // A list is used as given and any other sequence is read once into a list. Passing the
            // target itself does no harm, because every item is already present and so nothing is
            // added while it is being read.
            IList<string> toSafelyAdd = collection as IList<string> ?? collection.ToList();

            foreach (string item in toSafelyAdd)
            {
                // Duplicates in the input are added only once; adding ["a", "a"] to an empty
                // target leaves a single "a".
                if (!target.Contains(item))
                {
                    target.Add(item);
                }
            }
        }

        public static void SafeAdd(this ICollection<string> target, string item)
        {
            if (!target.Contains(item))
            {
                target.Add(item);
            }
        }

        public static void SafeRemove(this ICollection<string> target, IEnumerable<string> collection)
        {
            if (collection == null) { throw new ArgumentNullException("collection"); }

            // Always a copy, so the target itself can be passed as the collection.
            IList<string> toSafelyRemove = collection.ToList();

            foreach (string item in toSafelyRemove)
            {
                if (target.Contains(item))
                {
                    // Remove takes out one occurrence, so a target holding "a" twice still holds
                    // one "a" after removing ["a"].
                    target.Remove(item);
                }
            }
        }

        public static void SafeRemove(this ICollection<string> target, string item)
        {
            if (target.Contains(item))
            {
                target.Remove(item);
            }
        }
    }
}
