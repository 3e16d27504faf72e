/*
 * Attribute giving the WMI property name that a model property maps to, plus a SearchKey flag.
 */
using System;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Attributes
{
    public class NameProperty : Attribute
    {
        public NameProperty()
        {

        }

        public NameProperty(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool SearchKey { get; set; }
    }
}
