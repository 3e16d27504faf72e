/*
 * Marker attribute without data, applied to model members that are not WMI properties.
 */
using System;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes
{
    public class Ignore : Attribute
    {
    }
}
