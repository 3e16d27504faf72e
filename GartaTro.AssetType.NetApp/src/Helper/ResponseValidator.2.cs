/*
 * Applies an optional transformer to an SSH command's response and rejects a blank result:
 * required commands throw InvalidOperationException, optional ones get null.
 */
using GartaTro.Collector.Common.Interfaces;
using System;

namespace GartaTro.AssetType.NetApp.Helper
{
    public static class ResponseValidator
    {
        public static string Validate(string command, string response, ITrace traceLog, bool is7Mode, bool isOptional, Func<string, string> responseTransformer = null)
        {
            // The mode letter only labels the debug log lines.
            var mode = is7Mode ? "7" : "C";
            traceLog.Debug($"The response of ssh command {command} for {mode} mode before transformation is {response}");
            // When no responseTransformer is given, the raw response is used.
            var result = responseTransformer != null ? responseTransformer(response) : response;
            // Whitespace-only results count as empty, so a transformer returning spaces is treated
            // like one returning null.
            if (string.IsNullOrWhiteSpace(result))
            {
                if (!isOptional)
                    throw new InvalidOperationException($"Non-Optional Command {command} did not return valid response");
                else
                {
                    traceLog.Debug($"The response of ssh command {command} for {mode} mode after transformation is {result}");
                    return null;
                }
            }
            return result;
        }
    }
}
