using System;
using System.Collections.Generic;
using System.Linq;

namespace SeltaRio.Utility.Enums
{
    public abstract class EnumHelper<THelper, TEnum> : SingeltonBase<THelper> where THelper : SingeltonBase<THelper> where TEnum : struct, IConvertible
    {
		private string _enumToString = "";
		
		public EnumHelper(string enumToString)
        {
            // The struct and IConvertible constraint cannot restrict to enums here, so the check
            // happens at run time when the singleton is first created.
            if (!typeof(TEnum).IsEnum)
                throw new ArgumentException("TEnum is not an Enum");

			_enumToString = enumToString;
        }

        /// <summary>
        /// Returns true if input string can be parsed to a enum value
        /// </summary>
        /// <param name="value">Enum type value represented in string format</param>
        /// <returns>true if can be parsed to a enum</returns>
        public bool IsValid(string value)
        {
            TEnum parsedEnum;
            return TryParse(value, out parsedEnum);
        }

        /// <summary>
        /// Returns true if enum value input is valid.
        /// </summary>
        /// <param name="value">TEnum type value</param>
        /// <returns>true if is valid; otherwise false</returns>
        public bool IsValid(TEnum value)
        {
            return Validate(value);
        }

        /// <summary>
        /// Attempts to parse the string to the TEnum type
        /// </summary>
        /// <param name="value">Enum type value represented in string format</param>
        /// <param name="parsed">out parameter that holds parsed enum value if valid enum string; otherwise default</param>
        /// <returns>true if input string can be parsed to a enum value; otherwise false</returns>
        public bool TryParse(string value, out TEnum parsed)
        {
            // Enum.TryParse also accepts numeric strings that fit the type. Validate then rejects
            // numbers that are not a defined member.
            TEnum invalidEnum = default(TEnum);
            parsed = invalidEnum;
            if (Enum.TryParse(value, out invalidEnum) && Validate(invalidEnum))
            {
                parsed = invalidEnum;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses the input string to the TEnum type
        /// </summary>
        /// <param name="value">Enum type value represented in string format</param>
        /// <returns>TEnum value that was parsed from the string</returns>
        /// <exception cref="Exception">
        /// If Parse fails to convert the string to TEnum value, exception is thrown
        /// </exception>
        public TEnum Parse(string value)
        {
            TEnum parsed;
            if (TryParse(value, out parsed))
                return parsed;

			// The failure is logged before the throw. The message uses the display name given to
			// the constructor.
			var ex = new Exception($"Invalid {_enumToString} type");

			AppRunner.Trace.Error("Parsing enum failed", ex);

			throw ex;
        }

        /// <summary>
        /// Gets a list of all TEnum enum values
        /// </summary>
        /// <returns>IList of TEnum values</returns>
        public static IList<TEnum> GetValues()
        {
            // A new list is built each call, so Validate is linear in the number of members.
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToList();
        }

		#region .:: Private Members ::.
        private bool Validate(TEnum value)
        {
            // Only defined members pass. Combined flag values that are not themselves members
            // fail.
            return GetValues().Contains(value);
        }
		#endregion
	}
}
