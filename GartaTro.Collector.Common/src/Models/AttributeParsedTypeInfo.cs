/*
 * Pairs a Type with an attribute of type TAttribute, both set once in the constructor and
 * read-only from outside the class.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Common.Models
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
        public  TAttribute Attribute { get; private set; }

    }
}
