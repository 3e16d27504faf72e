/*
 * Rewrites a few exact exception messages into longer guidance that names the target address;
 * matching compares the whole message with ordinal, case-sensitive equality, so any other text,
 * including small wording changes, keeps the raw message with ". " appended.
 */
using System;

namespace SeltaRio.Utility
{
    public static class SyvoVelExceptionMessageBuilder
    {
        public static string BuildErrorMessageString(Exception exception, string address)
        {
            // Default result: "Timeout" becomes "Timeout. "; the exception must not be null, since
            // its Message is read first.
            var messageString = exception.Message + ". ";
            // Each case replaces the default entirely rather than appending to it.
            switch (exception.Message)
            {
                case "Invalid credentials":
                    messageString = "Authentication failed. Bad username and password.";
                    break;
                case "An error occurred establishing the connection, verify that the target configuration is valid":
                    messageString = GetConnectionErrorMessage(address);
                    break;
                case "WMI Query Failed":
                    messageString = GetWmiQueryErrorMessage(exception, address);
                    break;
                // This HRESULT message gets the same WMI guidance as a failed query, but its text
                // begins with a fixed "WMI Query Failed." instead of the exception's message.
                case "The remote procedure call failed. (Exception from HRESULT: 0x800706BE)":
                    messageString = GetRemoteProcedureFailedErrorMessage(exception, address);
                    break;
            }
            return messageString;
        }

        private static string GetWmiQueryErrorMessage(Exception exception, string address)
        {
            // The last line shows the inner exception's message when there is one, and otherwise
            // repeats the outer message.
            return exception.Message + ". " + $"Failed to connect to the WMI server on {address}.\n" +
                   $"\nThere might be a network problem or the server might be offline. Try again.\n" +
                   "\nIf this problem persists, there might be an issue with the WMI configuration on the remote server. In this case, the best workaround is to copy the GartaTro.exe to the server and attempt to run it locally. To combine the resulting *.SIOKIT files into a single report, start the collections within a few minutes of each other.\n" +
                   "Query that failed: " + (exception.InnerException?.Message ?? exception.Message);
        }

        private static string GetConnectionErrorMessage(string address)
        {
            // The text is built from the address alone; string concatenation turns a null address
            // into an empty gap.
            return "The Collector was unable to reach " + address + ".\n" +
                   "The error returned indicates that the RPC network service at that address was unreachable.\n" +
                   "\nThe RPC service is a required subsystem on the remote server used for WMI, the remote protocol that GartaTro uses to communicate.\n" +
                   "\nPossible causes for this include:\n" +
                   "\n- Incorrect address.\n- Firewall is blocking the WMI/RPC requests.\n- WMI (or RPC) has been disabled entirely on the remote server.\n" +
                   "\nCheck the address and any firewall issues and try again.\n" +
                   "\nAlternatively, you can copy GartaTro.exe to the server and run it locally. To combine the resulting *.SIOKIT files into a single report, start the collections within a few minutes of each other.\n";
        }

        private static string GetRemoteProcedureFailedErrorMessage(Exception exception, string address)
        {
            // The query line reads the inner exception first, as GetWmiQueryErrorMessage does.
            return "WMI Query Failed. " + $"Failed to connect to the WMI server on {address}.\n" +
                   $"\nThere might be a network problem or the server might be offline. Try again.\n" +
                   "\nIf this problem persists, there might be an issue with the WMI configuration on the remote server. In this case, the best workaround is to copy the GartaTro.exe to the server and attempt to run it locally. To combine the resulting *.SIOKIT files into a single report, start the collections within a few minutes of each other.\n" +
                   "Query that failed: " + (exception.InnerException?.Message ?? exception.Message);
        }
    }
}
