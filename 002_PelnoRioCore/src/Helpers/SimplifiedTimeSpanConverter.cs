/*
 * Json.NET converter for TimeSpan. It writes the value as a string in the format given to the
 * constructor and reads it back with TimeSpan.Parse.
 */
using System;
using Newtonsoft.Json;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public class SimplifiedTimeSpanConverter : JsonConverter
    {
        private readonly string _timeSpanFormat;

        public SimplifiedTimeSpanConverter(string timeSpanFormat)
        {
            _timeSpanFormat = timeSpanFormat;
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact TimeSpan type matches; a nullable TimeSpan does not.
            return objectType == typeof(TimeSpan);
        }

        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            if (objectType != typeof(TimeSpan))
                throw new ArgumentException();

            // Reading ignores _timeSpanFormat and uses TimeSpan.Parse with the current culture.
            // Any token that is not a string, such as null, becomes TimeSpan.Zero.
            return reader.Value is string value ? TimeSpan.Parse(value) : default;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var timeSpan = (TimeSpan)value;
            // For example, with the format "c", a value of 90 minutes is written as "01:30:00".
            writer.WriteValue(timeSpan.ToString(_timeSpanFormat));
        }
    }
}
