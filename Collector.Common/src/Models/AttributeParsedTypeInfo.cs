/*
 * Pairs a Type with an attribute value of type TAttribute, both fixed at construction because the
 * setters are private.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Collector.Common.Models
{
    [ExcludeFromCodeCoverage]
    public class AttributeParsedTypeInfo<TAttribute>
    {
        public AttributeParsedTypeInfo(Type type, TAttribute attribute)
        {
            Type = type;
            Attribute = attribute;
        }

        public Type Type { get; private set; }

        public TAttribute Attribute { get; private set; }
    }
}
