/*
 * Models one SqlServiceAdvancedProperty WMI row, a named setting of a SQL service that holds
 * either a string or a numeric value, and derives one text value and one boolean from them.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models
{
    [ClassProperty(Name = "SqlServiceAdvancedProperty")]
    class AdvancedProperties : WMIInstance
    {
        [NameProperty("IsReadOnly")]
        public bool IsReadOnly { get; set; }

        [NameProperty("PropertyName")]
        public string Name { get; set; }

        [NameProperty("PropertyNumValue")]
        public long? NumValue { get; set; }

        [NameProperty("PropertyStrValue")]
        public string StrValue { get; set; }

        [NameProperty("ServiceName")]
        public string Service { get; set; }

        [NameProperty("SqlServiceType")]
        public string ServiceType { get; set; }

        /// <summary>
        /// Prefers StrValue when it is non-empty, else the number as text, else null; for example,
        /// an empty StrValue with NumValue 5 gives "5".
        /// </summary>
        [Ignore]
        internal string Value
        {
            get
            {
                if(!string.IsNullOrEmpty(StrValue))
                {
                    return StrValue;
                }

                return NumValue.HasValue ? NumValue.ToString() : null;
            }
        }

        /// <summary>
        /// bool.TryParse accepts only true or false in any letter case, so a numeric setting such
        /// as "1", a null Value or any other text yields false.
        /// </summary>
        [Ignore]
        internal bool BooleanValue
        {
            get
            {
                if(bool.TryParse(Value, out bool val))
                {
                    return val;
                }

                return false;
            }
        }
    }
}
