using System;
using System.Globalization;
using System.Linq;

namespace VALDAFEN.App.IoKitAnalysis
{
    /// <summary>
    /// Basic storage class for attributes inside an Element.
    /// </summary>
    public class XmlAttribute
    {
        /// <summary>
        /// Caches the attribute name.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Caches the attribute value.
        /// </summary>
        public readonly string Value;

        /// <summary>
        /// Construct a new XML attribute.
        /// </summary>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <exception cref="ArgumentNullException">When name or value are null.</exception>
        public XmlAttribute(string name, string value)
        {
            if (name == null)
            {
                throw new ArgumentNullException($"{nameof(name)}");
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Name = name;
            Value = value;
        }

        /// <summary>
        /// Parse the value into a double floating point number.
        /// </summary>
        /// <returns>The double parsed, or exceptions.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the format is incorrect or the
        /// value overflows a 64-bit double floating point type.</exception>
        public double GetDouble()
        {
            try
            {
                double result = Double.Parse(Value, CultureInfo.InvariantCulture);
                return Double.IsNaN(result) ? 0.0 : result;
            }
            catch (FormatException fe)
            {
                if (Value.Equals("nan", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A "nan" value is read as zero.
                    return 0.0;
                }
                throw new IokitReaderException(string.Format("XmlAttribute::GetDouble() for name=\"{0}\" value=\"{1}\" threw a format exception", Name, Value), fe);
            }
            catch (OverflowException oe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetDouble() for name=\"{0}\" value=\"{1}\" threw an overflow exception", Name, Value), oe);
            }
        }

        /// <summary>
        /// Parse the value into a 32-bit integer.
        /// </summary>
        /// <returns>This attribute's value as a 32-bit int.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the format is incorrect or the
        /// value overflows a 32-bit signed integer.</exception>
        public int GetInt32()
        {
            try
            {
                return int.Parse(Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException fe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetInt32() for name=\"{0}\" value=\"{1}\" threw a format exception", Name, Value), fe);
            }
            catch (OverflowException oe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetInt32() for name=\"{0}\" value=\"{1}\" threw an overflow exception", Name, Value), oe);
            }
        }

        /// <summary>
        ///  Parse the value into a 32-bit unsigned integer.
        /// </summary>
        /// <returns>This attribute's value as a 32-bit unsigned int.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the format is incorrect or the
        /// value overflows a 32-bit unsigned integer.</exception>
        public uint GetUInt32()
        {
            try
            {
                return uint.Parse(Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException fe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetUInt32() for name=\"{0}\" value=\"{1}\" threw a format exception", Name, Value), fe);
            }
            catch (OverflowException oe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetUInt32() for name=\"{0}\" value=\"{1}\" threw an overflow exception", Name, Value), oe);
            }
        }

        /// <summary>
        /// Create a .Net Long type from the value.
        /// </summary>
        /// <returns>This attribute's value as a .Net Long type.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the format is incorrect or the
        /// value overflows a .Net Long.</exception>
        public long GetInt64()
        {
            try
            {
                return long.Parse(Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException fe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetInt64() for name=\"{0}\" value=\"{1}\" threw a format exception", Name, Value), fe);
            }
            catch (OverflowException oe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetInt64() for name=\"{0}\" value=\"{1}\" threw an overflow exception", Name, Value), oe);
            }
        }

        /// <summary>
        /// Create a .Net UInt64 type from the value.
        /// </summary>
        /// <returns>This attribute's value as a .Net UInt64 type.</returns>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the format is incorrect or the
        /// value overflows a .Net UInt64.</exception>
        public ulong GetUInt64()
        {
            try
            {
                return ulong.Parse(Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException fe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetUInt64() for name=\"{0}\" value=\"{1}\" threw a format exception", Name, Value), fe);
            }
            catch (OverflowException oe)
            {
                throw new IokitReaderException(string.Format("XmlAttribute::GetUInt64() for name=\"{0}\" value=\"{1}\" threw an overflow exception", Name, Value), oe);
            }
        }
    }
}
