/*
 * Maps a WMI object onto a model class through the model's [ClassProperty] (class name),
 * [NameProperty] (WMI property name) and [Ignore] (left out) attributes. WMISearcher calls it.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using GartaTro.AssetType.SqlServer.WmiHelper.Attributes;

namespace GartaTro.AssetType.SqlServer.WmiHelper
{
    public static class TypeHelper
    {
        /// <summary>
        /// The WMI class of the model: its [ClassProperty] name, else the type's own name.
        /// </summary>
        public static string GetClassName(Type type)
        {
            return type.GetCustomAttribute<ClassProperty>()?.Name ?? type.Name;
        }

        /// <summary>
        /// The WMI property names of the model, comma separated, for a SELECT list.
        /// </summary>
        public static string GetPropertiesToSearch(Type type)
        {
            return string.Join(", ", MappedProperties(type).Select(p => p.WmiName));
        }

        /// <summary>
        /// A new model instance filled from the WMI object; properties the object lacks stay unset.
        /// </summary>
        public static object LoadObject(ManagementObject managementObject, Type type)
        {
            var result = Activator.CreateInstance(type, true);
            var available = new HashSet<string>(managementObject.Properties.Cast<PropertyData>().Select(p => p.Name), StringComparer.OrdinalIgnoreCase);
            foreach (var (property, wmiName) in MappedProperties(type))
            {
                if (available.Contains(wmiName))
                {
                    property.SetValue(result, ConvertValue(managementObject[wmiName], property.PropertyType));
                }
            }

            if (result is WMIInstance instance)
            {
                instance.Scope = managementObject.Scope;
            }

            return result;
        }

        /// <summary>
        /// An ExpandoObject holding every property of the WMI object under its own name.
        /// </summary>
        public static object LoadDynamicObject(ManagementObject managementObject)
        {
            IDictionary<string, object> result = new ExpandoObject();
            foreach (PropertyData property in managementObject.Properties)
            {
                result[property.Name] = property.Value;
            }

            return result;
        }

        private static IEnumerable<(PropertyInfo Property, string WmiName)> MappedProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.CanWrite && p.GetCustomAttribute<Ignore>() == null)
                .Select(p => (p, p.GetCustomAttribute<NameProperty>()?.Name ?? p.Name));
        }

        private static object ConvertValue(object value, Type target)
        {
            if (value == null)
            {
                return null;
            }

            var type = Nullable.GetUnderlyingType(target) ?? target;
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }

            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
