using System.ComponentModel;

namespace GartaTro.Collector.Common;

public static class EnumExtensionMethods
{
    /// <summary>
    /// The text of the member's [Description] attribute, or the member name when it has none.
    /// </summary>
    public static string GetEnumDescription(this System.Enum enumValue)
    {
        var fi = enumValue.GetType().GetField(enumValue.ToString());
        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
        return attributes.Length > 0 ? attributes[0].Description : enumValue.ToString();
    }
}
