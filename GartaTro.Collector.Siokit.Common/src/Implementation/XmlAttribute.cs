/*
 * Holds one name/value pair read from an XML tag and converts the value text to a number only when
 * asked. Every getter parses with the invariant culture. Each getter rethrows FormatException or
 * OverflowException as an IokitReaderException that names the attribute and value and keeps the
 * original as the inner exception. Only the double getter maps NaN, and "nan" text, to 0.
 */
using System;
using System.Globalization;
using GartaTro.Collector.Common.Core;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public class XmlAttribute
    {
        /// <summary>
        /// Both fields are fixed at construction; Value is the raw text and is converted only when
        /// a getter is called.
        /// </summary>
        public readonly string Name;
        public readonly string Value;

        /// <summary>
        /// Null is rejected for either argument, but empty strings are accepted; an empty Value
        /// makes every numeric getter fail with a format error.
        /// </summary>
        public XmlAttribute(string name, string value)
        {
            if (name == null) { throw new System.ArgumentNullException(nameof(name)); }
            if (value == null) { throw new System.ArgumentNullException(nameof(value)); }

            this.Name = name;
            this.Value = value;
        }

        public double GetDouble()
        {
            try
            {
                // With invariant culture, '.' is the decimal point and ',' a thousands separator
                // on every machine, so "1,5" reads as 15.
                double result = Double.Parse(this.Value, CultureInfo.InvariantCulture);
                return Double.IsNaN(result) ? 0.0 : result;
            }
            catch (FormatException e)
            {
                // A NaN result, or a format error for "nan" in any letter case, falls back to 0. Other bad
                // text is rethrown with the name and value.
                if (this.Value.Equals("nan", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Legacy fix.  Plogs could write out "nan" instead of 0.0.  Values are only supposed to be posative numbers.
                    return 0.0;
                }

                throw new IokitReaderException(String.Format("XmlAttribute::GetDouble() for name=\"{0}\" value=\"{1}\" threw a format exception",
                    this.Name, this.Value), e);
            }
            catch (OverflowException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetDouble() for name=\"{0}\" value=\"{1}\" threw an overflow exception",
                    this.Name, this.Value), e);
            }
        }
        public int GetInt32()
        {
            try
            {
                // Integer parsing accepts surrounding whitespace and a leading sign but no decimal
                // point: "42" gives 42, "4.0" a format error and "2147483648" an overflow.
                return Int32.Parse(this.Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetInt32() for name=\"{0}\" value=\"{1}\" threw a format exception",
                    this.Name, this.Value), e);
            }
            catch (OverflowException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetInt32() for name=\"{0}\" value=\"{1}\" threw an overflow exception",
                    this.Name, this.Value), e);
            }
        }

        public uint GetUInt32()
        {
            try
            {
                // A negative value such as "-1" is out of the unsigned range, so it raises the
                // overflow variant rather than the format variant.
                return UInt32.Parse(this.Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetUInt32() for name=\"{0}\" value=\"{1}\" threw a format exception",
                    this.Name, this.Value), e);
            }
            catch (OverflowException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetUInt32() for name=\"{0}\" value=\"{1}\" threw an overflow exception",
                    this.Name, this.Value), e);
            }
        }

        public Int64 GetInt64()
        {
            try
            {
                // Same rules as GetInt32 with a 64-bit range, so "9223372036854775808" overflows.
                return Int64.Parse(this.Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetInt64() for name=\"{0}\" value=\"{1}\" threw a format exception",
                    this.Name, this.Value), e);
            }
            catch (OverflowException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetInt64() for name=\"{0}\" value=\"{1}\" threw an overflow exception",
                    this.Name, this.Value), e);
            }
        }

        public ulong GetUInt64()
        {
            try
            {
                return UInt64.Parse(this.Value, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetUInt64() for name=\"{0}\" value=\"{1}\" threw a format exception",
                    this.Name, this.Value), e);
            }
            catch (OverflowException e)
            {
                throw new IokitReaderException(String.Format("XmlAttribute::GetUInt64() for name=\"{0}\" value=\"{1}\" threw an overflow exception",
                    this.Name, this.Value), e);
            }
        }
    }
}
