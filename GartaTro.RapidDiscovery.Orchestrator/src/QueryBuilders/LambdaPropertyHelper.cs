/*
 * Returns an object's text, or an empty string for null; LambdaBuilder looks it up by name.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.QueryBuilders
{
    public static class LambdaPropertyHelper
    {
        public static string ConvertNullToEmptyString(object instance)
        {
            return instance?.ToString() ?? string.Empty;
        }
    }
}
