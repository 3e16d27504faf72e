/*
 * Reports an update-check outcome to the vendor's usage-tracking endpoint. The constructor stores
 * the API domain, registration flag, version and collector ID. TrackCollectorVersionCheck builds
 * the endpoint URL, sets a user agent from those fields and posts a small form. Any failure is
 * logged and swallowed, so the caller never sees an exception.
 */
using SeltaRio.Manager;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SeltaRio.Manager
{
    public class TrackingManager
    {
        private string _apiDomain;
        private string _currentVersion;
        private bool _isUnRegistered;
        private string _collectorId;

        public TrackingManager(string apiDomain, bool isUnRegistered, string currentVersion, string id)
        {
            _apiDomain = apiDomain;
            _isUnRegistered = isUnRegistered;
            _currentVersion = currentVersion;
            _collectorId = id;
        }

        #region HTTP Request
        private UriBuilder generateURL(string path)
        {
            // UriBuilder keeps the scheme and host of the domain and replaces its path with the
            // given one.
            UriBuilder uriBuilder = new UriBuilder(_apiDomain)
            {
                Path = path
            };
            return uriBuilder;
        }

        private UriBuilder getTrackVersionCollectorURL(bool newVersionAvailable)
        {
            string path = "Collector/TrackUsage";
            return generateURL(path);
        }
        #endregion

        private string getUserAgent()
        {
            // Returns a string that represents the current operating system.
            string operatingSystem = Environment.OSVersion.VersionString;
            // The result has the form "<type>/v<version> <OS version string>", where the type
            // depends only on the registration flag.
            string applicationType = _isUnRegistered ? "LO PersonalEdition" : "LO Registered";

            return $"{applicationType}/v{_currentVersion} {operatingSystem}";
        }


        public async Task TrackCollectorVersionCheck(bool newVersionAvailable)
        {
            try
            {
                // Setup connection
                var request = getTrackVersionCollectorURL(newVersionAvailable);

                // A new HttpClient is created and disposed for each report; a request running past
                // 60 seconds is cancelled and ends in the catch.
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(60);

                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.UserAgent.ParseAdd(getUserAgent());
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // The body is form-encoded, with the flag sent as "True" or "False" from
                    // bool.ToString.
                    FormUrlEncodedContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>() {
                       new KeyValuePair<string, string>("Id", _collectorId),
                       new KeyValuePair<string, string>("NewVersionAvailable", newVersionAvailable.ToString())
                    });

                    // The response is not inspected, so a non-success status passes silently and
                    // only thrown exceptions reach the log.
                    await client.PostAsync(request.ToString(), content);
                }
            }
            // Even if something fails we don't stop the application, this feature is only for tracking
            catch (Exception ex)
            {
                AppRunner.Trace.Error("Failed", ex);
            }
        }
    }
}
