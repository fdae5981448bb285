using Newtonsoft.Json;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    /// <summary>
    /// Name table that adds each property name it meets, up to a limit, so repeated names share
    /// one string instance while reading.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AutomaticJsonNameTable : DefaultJsonNameTable
    {
        private int _nAutoAdded;
        private readonly int _maxToAutoAdd;

        public AutomaticJsonNameTable(int maxToAutoAdd)
        {
            _maxToAutoAdd = maxToAutoAdd;
        }

        public override string Get(char[] key, int start, int length)
        {
            var s = base.Get(key, start, length);

            if (s == null && _nAutoAdded < _maxToAutoAdd)
            {
                s = new string(key, start, length);
                Add(s);
                _nAutoAdded++;
            }

            return s;
        }
    }
}
