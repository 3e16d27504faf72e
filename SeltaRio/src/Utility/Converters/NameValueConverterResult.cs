/*
 * A plain holder pairing a name with an untyped value.
 */
using System;

namespace SeltaRio.Utility.Converters
{
    /// <summary>
    /// NameValueConverterResult
    /// </summary>
    public class NameValueConverterResult
    {
        public string Name { get; set; }
        public Object Value { get; set; }
    }
}
