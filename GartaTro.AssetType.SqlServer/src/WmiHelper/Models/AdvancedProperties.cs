/*
 * Models one row of the SqlServiceAdvancedProperty WMI class, where each advanced setting of a SQL
 * service holds either a string or a numeric value. Two ignored helpers fold that pair into one
 * string and a boolean.
 */
using System;
using GartaTro.AssetType.SqlServer.WmiHelper.Attributes;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Models
{
    [ClassProperty(Name = "SqlServiceAdvancedProperty")]
    class AdvancedProperties : WMIInstance
    {

        [NameProperty("IsReadOnly")]
        public bool IsReadOnly { get; set; }

        [NameProperty("PropertyName")]
        public string Name { get; set; }

        [NameProperty("PropertyNumValue")]
        public Int64? NumValue { get; set; }

        [NameProperty("PropertyStrValue")]
        public string StrValue { get; set; }

        [NameProperty("ServiceName")]
        public string Service { get; set; }

        [NameProperty("SqlServiceType")]
        public string ServiceType { get; set; }

        /// <summary>
        /// A non-empty string value wins; otherwise the number is returned as text, or null when
        /// both are missing.
        /// </summary>
        [Ignore]
        internal string Value => !string.IsNullOrEmpty(StrValue) ? StrValue : NumValue?.ToString();

        [Ignore]
        internal bool BooleanValue
        {
            get
            {
                // Anything other than "true" or "false" (case-insensitive), including null or a
                // numeric 1, yields false.
                var result = bool.TryParse(Value, out var boolValue);
                return result ? boolValue : false;
            }
        }

    }
}
