/*
 * REST client of a Pure array at https://{Host}/. The login picks the newest API version the
 * array offers (GET api/api_version) and every command is then read from api/{version}/{command}.
 * BasicAuthenticate (REST 1.x) trades user name and password for an API token and opens a session
 * with it (session cookie). JwtAuthenticate (REST 2.x) signs a token with the configured RSA key
 * and trades it for a bearer token. A refused login throws PureAuthenticationException.
 */
using GartaTro.AssetType.Pure.Config;
using GartaTro.AssetType.Pure.Exception;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Pure.Helper
{
    public class PureConnector : IPureConnector, IDisposable
    {
        private readonly PureConfig _config;
        private readonly ITrace _trace;
        private readonly HttpClient _httpClient;
        private string _apiVersion;

        public PureConnector(ITrace logger, PureConfig config)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));

            _config = config;
            _trace = new ContextLogger(logger, "Connector");

            // The cookie container keeps the REST 1.x session cookie.
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer() };
            handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, policyErrors) =>
                config.IgnoreServerCertificateErrors || policyErrors == SslPolicyErrors.None;
            _httpClient = new HttpClient(handler) { BaseAddress = new Uri($"https://{config.Host}/") };
        }

        public async Task<string> GetResponseStringAsync(string uri, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(uri, nameof(uri));
            _trace.Debug($"Getting {uri}...");

            var res = await _httpClient.GetAsync(uri, cancellationToken);
            var payload = await res.Content.ReadAsStringAsync(cancellationToken);
            if (!res.IsSuccessStatusCode)
            {
                _trace.Error($"Failed GET {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {payload}");
                if (res.StatusCode == HttpStatusCode.Unauthorized)
                    throw new PureAuthenticationException($"Not authorized to read {uri}.");
                if (optional)
                    return null;
                throw new HttpRequestException($"GET {uri} failed with status code {(int)res.StatusCode} - {res.ReasonPhrase}", null, res.StatusCode);
            }
            progressReport?.Report(new ProgressDetails(uri, 100));
            return payload;
        }

        /// <summary>
        /// REST 2.x answers { items, continuation_token }: the next pages are asked for with the
        /// token until none is given, and the items of all pages come back as one JSON array.
        /// Other answers (REST 1.x) come back as they are.
        /// </summary>
        public async Task<string> GetPaginatedResponseAsync(string command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            Enforce.NotNullOrWhitespace(command, nameof(command));
            var uri = $"api/{_apiVersion}/{command}";

            var text = await GetResponseStringAsync(uri, progressReport, cancellationToken, optional);
            if (text == null || !(JToken.Parse(text) is JObject page && page["items"] is JArray items))
                return text;

            while (page.Value<string>("continuation_token") is string token && token.Length > 0)
            {
                var next = $"{uri}{(uri.Contains('?') ? "&" : "?")}continuation_token={Uri.EscapeDataString(token)}";
                page = JObject.Parse(await GetResponseStringAsync(next, progressReport, cancellationToken, false));
                foreach (var item in page["items"] ?? new JArray())
                    items.Add(item);
            }
            return items.ToString();
        }

        public Task<string> GetLatestApiVersion(CancellationToken cancellationToken)
        {
            return GetLatestVersion(2, cancellationToken);
        }

        public Task<string> GetLatestLegacyApiVersion(CancellationToken cancellationToken)
        {
            return GetLatestVersion(1, cancellationToken);
        }

        private async Task<string> GetLatestVersion(int major, CancellationToken cancellationToken)
        {
            var versions = JObject.Parse(await GetResponseStringAsync("api/api_version", null, cancellationToken, false))["version"];
            return versions?.Values<string>().Select(Version.Parse).Where(v => v.Major == major).Max()?.ToString()
                ?? throw new NotSupportedException($"{_config.Host} offers no REST API {major}.x version.");
        }

        public async Task BasicAuthenticate(string username, SecureString password, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(username, nameof(username));
            Enforce.NotNull(password, nameof(password));

            _apiVersion = await GetLatestLegacyApiVersion(cancellationToken);
            var credentials = new JObject { ["username"] = username, ["password"] = new NetworkCredential(string.Empty, password).Password };
            var token = await PostAsync($"api/{_apiVersion}/auth/apitoken", new StringContent(credentials.ToString(Formatting.None), Encoding.UTF8, "application/json"), cancellationToken);
            var session = new JObject { ["api_token"] = token["api_token"] };
            await PostAsync($"api/{_apiVersion}/auth/session", new StringContent(session.ToString(Formatting.None), Encoding.UTF8, "application/json"), cancellationToken);
            progressReport?.Report(new ProgressDetails($"Logged in to {_config.Host} (REST {_apiVersion})", 100));
        }

        public async Task JwtAuthenticate(string issuer, string clientId, string keyId, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrWhitespace(issuer, nameof(issuer));
            Enforce.NotNullOrWhitespace(clientId, nameof(clientId));
            Enforce.NotNullOrWhitespace(keyId, nameof(keyId));
            Enforce.NotNull(_config.PrivateKey, nameof(_config.PrivateKey));

            _apiVersion = await GetLatestApiVersion(cancellationToken);

            // RS256 token: header.payload.signature, each base64url without padding.
            static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = Base64Url(Encoding.UTF8.GetBytes(new JObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = keyId }.ToString(Formatting.None)));
            var payload = Base64Url(Encoding.UTF8.GetBytes(new JObject { ["aud"] = clientId, ["sub"] = issuer, ["iss"] = issuer, ["iat"] = now, ["exp"] = now + 3600 }.ToString(Formatting.None)));
            using var rsa = RSA.Create();
            rsa.ImportFromPem(new NetworkCredential(string.Empty, _config.PrivateKey).Password);
            var signature = Base64Url(rsa.SignData(Encoding.ASCII.GetBytes($"{header}.{payload}"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            var token = await PostAsync("oauth2/1.0/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "urn:ietf:params:oauth:grant-type:token-exchange",
                ["subject_token"] = $"{header}.{payload}.{signature}",
                ["subject_token_type"] = "urn:ietf:params:oauth:token-type:jwt"
            }), cancellationToken);
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
            progressReport?.Report(new ProgressDetails($"Logged in to {_config.Host} (REST {_apiVersion})", 100));
        }

        /// <summary>
        /// Login requests: 400, 401 and 403 mean the credentials were refused.
        /// </summary>
        private async Task<JObject> PostAsync(string uri, HttpContent content, CancellationToken cancellationToken)
        {
            var res = await _httpClient.PostAsync(uri, content, cancellationToken);
            var payload = await res.Content.ReadAsStringAsync(cancellationToken);
            if (!res.IsSuccessStatusCode)
            {
                _trace.Error($"Failed POST {uri} with status code {(int)res.StatusCode} - {res.ReasonPhrase} - Response Payload: {payload}");
                if (res.StatusCode == HttpStatusCode.BadRequest || res.StatusCode == HttpStatusCode.Unauthorized || res.StatusCode == HttpStatusCode.Forbidden)
                    throw new PureAuthenticationException($"Invalid credentials for {_config.Host}: {payload}");
                throw new HttpRequestException($"POST {uri} failed with status code {(int)res.StatusCode} - {res.ReasonPhrase}", null, res.StatusCode);
            }
            return string.IsNullOrWhiteSpace(payload) ? new JObject() : JObject.Parse(payload);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
