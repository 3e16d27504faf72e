/*
 * Attribute that carries a WMI class name and an optional namespace for a model type, as on
 * MachineInformation.
 */
using System;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Attributes
{
    public class ClassProperty : Attribute
    {
        public ClassProperty()
        {
        }

        public ClassProperty(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Namespace { get; set; }
    }
}
