/*
 * Attribute placed on model types to record a WMI class name and an optional namespace; the
 * parameterless constructor leaves both null.
 */
using System;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes
{
    public class ClassProperty : Attribute
    {
        public ClassProperty() { }
        public ClassProperty(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
        public string Namespace { get; set; }
    }
}
