/*
 * How a collector gathers data. None is 0, Api 1 and Script 2.
 */
namespace SeltaRio.Utility.Enums
{
    public enum CollectorMethodOptions
    {
        None,
        Api,
        Script
    }
}
