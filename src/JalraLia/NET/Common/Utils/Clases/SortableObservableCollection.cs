using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalraLia.NET.Common.Utils.Clases
{
    /// <summary>
    /// An observable collection that sorts and filters in place. Items are moved, not replaced,
    /// so bound views keep their containers and selection.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Stable sort by the comparison: items that compare equal keep their order.
        /// </summary>
        public void Sort(Comparison<T> comparison)
        {
            // Positions are tracked by original index, so items that are equal by Equals are
            // still told apart.
            List<int> order = Enumerable.Range(0, Count).OrderBy(i => this[i], Comparer<T>.Create(comparison)).ToList();
            List<int> current = Enumerable.Range(0, Count).ToList();
            for (int target = 0; target < order.Count; target++)
            {
                int position = current.IndexOf(order[target]);
                if (position == target) continue;
                Move(position, target);
                current.RemoveAt(position);
                current.Insert(target, order[target]);
            }
        }

        /// <summary>
        /// Bubble sort: mustSwap gets two neighbours and returns true when they are out of order.
        /// Neighbours it leaves alone keep their order.
        /// </summary>
        public void SortViaBubbels(Func<T, T, bool> mustSwap)
        {
            bool swapped = true;
            for (int end = Count - 1; end > 0 && swapped; end--)
            {
                swapped = false;
                for (int i = 0; i < end; i++)
                {
                    if (mustSwap(this[i], this[i + 1]))
                    {
                        Move(i + 1, i);
                        swapped = true;
                    }
                }
            }
        }
    }
}
