/*
 * Base for singleton helpers that parse and validate strings and values against one enum type.
 * Only values matching a defined member are accepted. TryParse feeds both Parse and IsValid, and
 * every check goes through Validate, which scans GetValues. The label passed to the constructor
 * appears only in Parse's error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeltaRio.Utility.Enums
{
    public abstract class EnumHelper<THelper, TEnum> : SingeltonBase<THelper>
        where THelper : SingeltonBase<THelper>
        where TEnum : struct, IConvertible
    {
        private string _enumToString = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public EnumHelper(string enumToString)
        {
            // The generic constraint cannot require an enum, so this runtime check rejects other
            // structs; through SingeltonBase, the failure surfaces when Instance is first read.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum is not an Enum");
            }
            _enumToString = enumToString;
        }

        /// <summary>
        /// Returns if the parse/value is valid
        /// </summary>
        public bool IsValid(string value)
        {
            return TryParse(value, out var parsed);
        }

        /// <summary>
        /// Returns if the value is valid
        /// </summary>
        public bool IsValid(TEnum value)
        {
            return Validate(value);
        }

        /// <summary>
        /// Try Parses the string into the enum
        /// </summary>
        public bool TryParse(string value, out TEnum parsed)
        {
            // parsed stays default(TEnum) on every failure path.
            TEnum type = default(TEnum);
            parsed = type;
            // Enum.TryParse also accepts numeric text, so "42" parses to (TEnum)42 even when no
            // such member exists, and Validate then rejects it unless 42 is defined. This overload
            // is case-sensitive, and null or empty text fails.
            if (Enum.TryParse(value, out type))
            {
                if (Validate(type))
                {
                    parsed = type;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses the string into the enum
        /// </summary>
        public TEnum Parse(string value)
        {
            if (TryParse(value, out var parsed))
            {
                return parsed;
            }
            // The exception is logged before it is thrown, so the failure is traced even if a
            // caller swallows it; the message reads, for example, "Invalid Asset Type type".
            var exception = new Exception(string.Format("Invalid {0} type", _enumToString));
            AppRunner.Trace.Error("Parsing enum failed", exception);
            throw exception;
        }

        /// <summary>
        /// Returns a list of all of the values inside of this enum
        /// </summary>
        public static System.Collections.Generic.IList<TEnum> GetValues()
        {
            // Builds a new list on every call, so each Validate scans all members again.
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToList();
        }

        /// <summary>
        /// Validates that the value is within the list of enum values.
        /// </summary>
        private bool Validate(TEnum value)
        {
            return GetValues().Contains(value);
        }
    }
}
