/*
 * Converts between JSON streams and Json.NET objects. ToJObject reads a single object and closes
 * the stream. ToJObjectEnumerable reads an array and rewinds the stream for reuse. ToStream writes
 * objects into a rewound MemoryStream.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Cohesity.Utilities
{
    public static class StreamExtenstions
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "By design.")]
        public static JObject ToJObject(this Stream stream)
        {
            // Disposing the readers also closes the source stream, so it cannot be read again
            // afterwards.
            using (var sr = new StreamReader(stream))
            using (var reader = new JsonTextReader(sr))
            {
                return new JsonSerializer().Deserialize<JObject>(reader);
            }
        }

        public static IEnumerable<JObject> ToJObjectEnumerable(this Stream stream)
        {
            // CloseInput is false so the source stream stays open for the rewind below. The input
            // must be a JSON array.
            using (var reader = new JsonTextReader(new StreamReader(stream))
            {
                CloseInput = false,
            })
            {
                var objects = new JsonSerializer().Deserialize<IEnumerable<JObject>>(reader);
                // The array is fully read into memory before this rewind, so callers can read the
                // stream again from the start. A non-seekable stream throws here.
                stream.Seek(0, SeekOrigin.Begin);
                return objects;
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "By design.")]
        public static Stream ToStream(this IEnumerable<JObject> objects)
        {
            var stream = new MemoryStream();
            // CloseOutput is false so the MemoryStream survives the writer's disposal. Flush
            // pushes buffered text into it, and the seek rewinds it before it is returned.
            using (var writer = new JsonTextWriter(new StreamWriter(stream))
            {
                CloseOutput = false,
            })
            {
                new JsonSerializer().Serialize(writer, objects);
                writer.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }
        }
    }
}
