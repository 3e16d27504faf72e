/*
 * Marker attribute with no members, placed on model properties that carry no WMI property name.
 */
using System;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Attributes
{
    public class Ignore : Attribute
    {
    }
}
