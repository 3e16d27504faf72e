/*
 * Attribute names used in the settings. Type is the only member besides None.
 */
using System;

namespace SeltaRio.Utility.Settings
{
    public enum XmlAttributeType
    {
        None,
        Type
    }

}
