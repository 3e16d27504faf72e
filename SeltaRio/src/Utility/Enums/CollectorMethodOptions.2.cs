/*
 * Lists collection methods None, Api and Script, numbered 0 to 2.
 */
namespace SeltaRio.Utility.Enums
{
    public enum CollectorMethodOptions
    {
        None,
        Api,
        Script // Syslog
    }
}
