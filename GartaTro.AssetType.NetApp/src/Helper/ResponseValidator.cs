/*
 * Applies an optional transformer to a command's output and decides whether the result is usable;
 * RunCommand in both connectors calls it.
 */
using GartaTro.Collector.Common.Interfaces;
using System;

namespace GartaTro.AssetType.NetApp.Helper
{
    /// <summary>
    /// This class defines static methods used to validate and transform the response.
    /// </summary>
    public static class ResponseValidator
    {
        /// <summary>
        /// An absent or unchanged transformation returns the original text. A changed result that
        /// is blank gives null for optional commands and an InvalidOperationException otherwise;
        /// for example, a transformer that maps "x" to " " makes a required command fail.
        /// </summary>
        public static string Validate(string command, string response, ITrace traceLog, bool is7Mode, bool isOptional, Func<string, string> responseTransformer = null)
        {
            if (responseTransformer == null)
            {
                return response;
            }
            string transResponse = responseTransformer(response);
            // Compares by string value; output the transformer left the same is returned without
            // logging.
            if (transResponse == response)
            {
                return response;
            }

            traceLog.Debug("The transformed response of ssh command " + command + " is " + transResponse);
            if (string.IsNullOrWhiteSpace(transResponse))
            {
                if (isOptional)
                {
                    return null;
                }
                else
                {
                    throw new InvalidOperationException("Non-Optional Command " + command + " did not return valid response");
                }
            }
            return transResponse;
        }

    }
}
