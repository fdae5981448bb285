/*
 * A list of items that also carries a header Key, filled once from the given items at
 * construction.
 */
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace PelnoRio.Core.Models

{
    [Preserve(AllMembers = true)]
    public class Grouping<THeader, TItem> : List<TItem>
    {
        public THeader Key { get; }

        public Grouping(THeader key, IEnumerable<TItem> items)
        {
            Key = key;
            AddRange(items);
        }
    }
}
