/*
 * Attribute binding a model property to a WMI property name; SearchKey is a flag that none of the
 * models here set.
 */
using System;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes
{
    public class NameProperty : Attribute
    {
        public NameProperty() { }
        public NameProperty(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
        public bool SearchKey { get; set; }
    }
}
