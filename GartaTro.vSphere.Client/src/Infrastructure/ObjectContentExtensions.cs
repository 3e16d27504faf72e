/*
 * Turns a retrieved ObjectContent's property set into a dictionary keyed by property name;
 * ToDictionary throws if two properties share a name.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Infrastructure
{
    public static class ObjectContentExtensions
    {
        public static Dictionary<string, object> FlattenRetrievedPropertySet(this ObjectContent content)
        {
            return content.propSet.ToDictionary(dynamicProperty => dynamicProperty.name, dynamicProperty => dynamicProperty.val);
        }
    }
}
