/*
 * Lists XML attribute kinds; Type is the only member besides None.
 */
namespace SeltaRio.Utility.Settings
{
    public enum XmlAttributeType
    {
        None,
        Type
    }
}
