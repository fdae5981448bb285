/*
 * An ObservableCollection that keeps itself ordered by SortingSelector, ascending or descending,
 * after each add, replace or move. On each change it finds the first item out of place and moves
 * only that one. That Move raises a further notification, so the order settles through repeated
 * single moves.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace PelnoRio.Core.Models
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public Func<T, object> SortingSelector { get; set; }

        public bool Descending { get; set; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // Nothing is sorted when there is no selector, or after a removal or reset.
            if (SortingSelector == null || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
                return;

            var query = this
              .Select((item, index) => (Item: item, Index: index));

            query = Descending
              ? query.OrderByDescending(tuple => SortingSelector(tuple.Item))
              : query.OrderBy(tuple => SortingSelector(tuple.Item));

            // Example: [1, 3, 2] sorted ascending is [1, 2, 3]. The first mismatch is at new index
            // 1, where old index 2 belongs, so Move(2, 1) runs. The nested notification then finds
            // nothing left to move.
            foreach (var tuple in query
              .Select((tuple, index) => (OldIndex: tuple.Index, NewIndex: index))
              .Where(o => o.OldIndex != o.NewIndex)) {
                Move(tuple.OldIndex, tuple.NewIndex);
                break;
            }
        }
    }
}
