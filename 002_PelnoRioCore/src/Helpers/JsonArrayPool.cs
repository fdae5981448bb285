/*
 * Hands Json.NET's buffer requests to the shared .NET char ArrayPool, so the serializer rents and
 * returns buffers instead of allocating new ones.
 */
using System.Buffers;
using Newtonsoft.Json;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public class JsonArrayPool : IArrayPool<char>
    {
        public char[] Rent(int minimumLength)
        {
            // The shared pool may return an array longer than minimumLength.
            return ArrayPool<char>.Shared.Rent(minimumLength);
        }

        public void Return(char[] array)
        {
            ArrayPool<char>.Shared.Return(array);
        }
    }
}
