/*
 * Deserializes JSON from a stream with one shared Json.NET JsonSerializer. For types listed in
 * _eligibleForJsonNameTable, the reader also gets a shared property name table and char array
 * pool, so property-name strings and buffers can be reused across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Helpers;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class JsonConverterService : IJsonConverterService
    {
        private readonly JsonSerializer _serializer;

        private readonly IArrayPool<char> _jsonArrayPool;
        private readonly DefaultJsonNameTable _jsonNameTable;

        private readonly HashSet<Type> _eligibleForJsonNameTable;

        public JsonConverterService()
        {
            _serializer = new JsonSerializer();

            _jsonArrayPool = new JsonArrayPool();
            _jsonNameTable = new AutomaticJsonNameTable(100);

            _eligibleForJsonNameTable = new HashSet<Type>();
        }

        public T Deserialize<T>(Stream stream)
        {
            // Disposing the StreamReader also disposes the passed stream, so the stream cannot be
            // read again after this call.
            using (var sr = new StreamReader(stream))
            {
                using (var reader = new JsonTextReader(sr))
                {
                    if (ShouldUseJsonNameTable<T>())
                    {
                        reader.PropertyNameTable = _jsonNameTable;
                        reader.ArrayPool = _jsonArrayPool;
                    }

                    return _serializer.Deserialize<T>(reader);
                }
            }
        }

        private bool ShouldUseJsonNameTable<T>()
        {
            return _eligibleForJsonNameTable.Contains(typeof(T));
        }
    }
}
