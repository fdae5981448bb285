using Newtonsoft.Json.Converters;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    /// <summary>
    /// Reads and writes dates in the fixed format given in the JsonConverter attribute.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter(string format)
        {
            DateTimeFormat = format;
        }
    }
}
