/*
 * Builds an OrchestratorCollection from a JSON manifest given as a file or a string. Before
 * parsing, each !{name} or !{name,default} token in the raw text is replaced with a value from the
 * environment, from name=value command-line arguments, or from the generated timestamp and date.
 * The substituted text is then deserialized into CollectionConfig, using converters for secure
 * strings, IP addresses and string enums. The session overloads also merge the session's own
 * Config into the manifest's config block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry;

namespace GartaTro.Collector.Next.Orchestrator
{
    public static class CollectorOrchestrator
    {
        /// <summary>
        /// Backslashes are doubled first so that the backslashes added before quotes are not
        /// doubled again. This keeps a substituted value inside its JSON string literal; for
        /// example, C:\tmp becomes C:\\tmp.
        /// </summary>
        private static string EscapeForJson(string value) => value
            .Replace(@"\", @"\\")
            .Replace("\"", "\\\"")
            .Replace("'", @"\'");

        private static Dictionary<string, string> LoadPlaceholderValues()
        {
            var args = Environment.GetCommandLineArgs();
            var map = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            // Keys compare case-insensitively, so PATH and Path map to the same entry.
            foreach (System.Collections.DictionaryEntry envar in Environment.GetEnvironmentVariables())
                map[envar.Key.ToString()] = EscapeForJson(envar.Value.ToString());
            // Index 0 is the program path, so the scan starts at 1. Arguments are read after the
            // environment, so they override a variable with the same name.
            for (int x = 1; x < args.Length; x++)
            {
                int pos = args[x].IndexOf('=');
                // Arguments with no '=' or starting with '=' are skipped. For 'region=a=b', only
                // the first '=' splits, giving key region and value 'a=b'.
                if (pos > 0)
                {
                    string key = args[x].Substring(0, pos);
                    string val = EscapeForJson(args[x].Substring(pos + 1));

                    map[key] = val;

                }
            }
            // These are set last, so the generated values win over any variable or argument named
            // timestamp or date.
            map["timestamp"] = DateTime.UtcNow.ToString("yyyyMMddTHHmmss");
            map["date"] = DateTime.UtcNow.ToString("yyyy-MM-dd");
            return map;
        }

        private static string ReplacePlaceholders(string inputText)
        {
            if (inputText == null)
                return null;
            // The map is rebuilt on every call, so it reflects the environment and UTC time at the
            // moment of parsing.
            var placeholderValues = LoadPlaceholderValues();

            // The lazy match stops at the first '}', so a placeholder name cannot contain '}'.
            // Matching that runs longer than one second throws RegexMatchTimeoutException.
            var rgx = new System.Text.RegularExpressions.Regex(@"!{(.*?)}", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1));
            var matches = rgx.Matches(inputText);
            foreach (System.Text.RegularExpressions.Match mValue in matches)
            {
                // This strips the leading '!{' and the trailing '}'. For '!{region, east}' it
                // yields 'region, east', which splits into name 'region' and default 'east'; any
                // text after a second comma is ignored.
                var matchValue = mValue.Value.Substring(2, mValue.Value.Length - 3);
                var matchParams = matchValue.Split(',');
                var defaultValue = matchParams.Length > 1 ? matchParams[1].Trim() : "";
                string placeholderValue;
                // Replace swaps every copy of the token at once. An unknown name with no default
                // becomes an empty string.
                inputText = inputText.Replace("!{" + matchValue + "}", placeholderValues.TryGetValue(matchParams[0].Trim(), out placeholderValue) ? placeholderValue : defaultValue);
            }
            return inputText;
        }

        /// <summary>
        /// Load configuration and substitute env & arg place holders
        /// </summary>
        /// <param name="jsonConfigFilename">source of config block</param>
        public static OrchestratorCollection MakeCollectionConfigFromFile(string jsonConfigFilename, ITrace logger, IPlatformInfo platformInfo, ITelemetryCollector telemetryCollector) =>
            MakeCollectionConfig(File.ReadAllText(jsonConfigFilename), logger, platformInfo, telemetryCollector);

        /// <summary>
        /// Load configuration and substitute env & arg place holders
        /// </summary>
        /// <param name="payload">source of config block</param>
        public static OrchestratorCollection MakeCollectionConfig(string payload, ITrace logger, IPlatformInfo platformInfo, ITelemetryCollector telemetryCollector) =>
            OrchestratorCollection.Make(
                JsonConvert.DeserializeObject<CollectionConfig>(
                    CollectorOrchestrator.ReplacePlaceholders(
                        payload
                        ),
                    new JsonSerializerSettings { Converters = new List<JsonConverter> { new SecureStringConverter(), new IpAddressConverter(), new StringEnumConverter() } }
                )
                , logger, platformInfo, telemetryCollector);


        /// <summary>
        /// Load configuration and substitute env & arg place holders, then merges parameters in
        /// </summary>
        /// <param name="jsonConfigFilename">input file</param>
        public static OrchestratorCollection MakeCollectionConfigFromFile(Interfaces.ICollectorSession session, string jsonConfigFilename) =>
            MakeCollectionConfig(session, File.ReadAllText(jsonConfigFilename));

        /// <summary>
        /// Load configuration and substitute env & arg place holders, then merges parameters in
        /// </summary>
        /// <param name="payload">buffer containing manifest</param>
        public static OrchestratorCollection MakeCollectionConfig(Interfaces.ICollectorSession session, string payload)
        {
            var manifest = JsonConvert.DeserializeObject<CollectionConfig>(
                CollectorOrchestrator.ReplacePlaceholders(payload),
                new JsonSerializerSettings { Converters = new List<JsonConverter> { new SecureStringConverter(), new IpAddressConverter(), new StringEnumConverter() } }
            );
            // An absent config block becomes an empty object so the merge below has a target.
            if (manifest.config == null)
                manifest.config = new JObject();
            // Session values overwrite manifest values with the same name, nested objects merge,
            // and arrays merge by position. Nulls in the session config leave manifest values
            // unchanged.
            if (session.Config != null)
                manifest.config.Merge(JObject.FromObject(session.Config), new JsonMergeSettings()
                {
                    MergeArrayHandling = MergeArrayHandling.Merge,
                    MergeNullValueHandling = MergeNullValueHandling.Ignore,
                    PropertyNameComparison = StringComparison.InvariantCultureIgnoreCase
                });
            return OrchestratorCollection.Make(
                manifest,
                session.Log, session.ExecutionContext, session.Telemetry);

        }
    }
}
