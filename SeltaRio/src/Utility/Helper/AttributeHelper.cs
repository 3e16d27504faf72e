/*
 * Builds a lookup from attribute keys to the types in the executing assembly that carry a given
 * attribute, pairing each type with the attribute instance found on it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using SeltaRio.Utility.Interfaces;

using GartaTro.Collector.Common.Models;

namespace SeltaRio.Utility.Helper
{
    public static class AttributeHelper
    {
        public static Dictionary<TKey, AttributeParsedTypeInfo<TAttribute>> GetListForAttribute<TKey, TAttribute>() where TAttribute : IAttribute<TKey>
        {
            var attributeTypes = Assembly.GetExecutingAssembly().GetTypes()
                .Where(w => w.IsDefined(typeof(TAttribute), false))
                .Select(s => s);

            var retVal = new Dictionary<TKey, AttributeParsedTypeInfo<TAttribute>>();

            foreach (var type in attributeTypes)
            {
                foreach (var item in type.GetCustomAttributes(false).OfType<TAttribute>())
                {
                    // Dictionary.Add throws on a duplicate or null key, so two attributes sharing
                    // a Key anywhere in the assembly abort the whole scan.
                    retVal.Add(item.Key, new AttributeParsedTypeInfo<TAttribute>(type, item));
                }
            }

            return retVal;
        }
    }
}
