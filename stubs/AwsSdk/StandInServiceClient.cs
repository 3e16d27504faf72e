// Stand-in for the AWSSDK service packages that are not served here (AutoScaling, ElasticLoadBalancing,
// ElasticLoadBalancingV2, Glacier, ElasticFileSystem, RDS, CloudWatch, ECS, EKS). Each service file in this
// folder holds, under the package's own namespaces, only the clients, requests, responses and model members
// that the AWS collector (GartaTro.Cloud.Aws.Collector) calls. The calls are real: requests are signed with
// AWSSDK.Core's SigV4SigningHandler and sent to the service endpoint, or to AWS_ENDPOINT_URL when it is set
// (moto's server in the tests); answers are read into the model classes (Query protocol: XML; JSON and
// REST-JSON protocols: JSON), and error answers become AmazonServiceException with the service's error code
// and HTTP status.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.Endpoints;
using Amazon.Runtime.Internal;
using Amazon.Runtime.Signing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace AwsSdkStandIn
{
    /// <summary>Names the list element of a Query-protocol list parameter when it is not "member".</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class QueryListAttribute : Attribute
    {
        public QueryListAttribute(string memberName) { MemberName = memberName; }
        public string MemberName { get; }
    }

    public abstract class StandInServiceClient : AmazonServiceClient
    {
        private static readonly JsonSerializerSettings RequestSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new ConstantClassConverter() }
        };

        private static readonly JsonSerializerSettings ResponseSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new ConstantClassConverter() }
        };

        private readonly HttpClient _http;
        private readonly Uri _endpoint;

        protected StandInServiceClient(string accessKeyId, string secretAccessKey, RegionEndpoint region, string signingName)
            : base(accessKeyId, secretAccessKey, new StandInConfig(region, signingName))
        {
            var configured = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            _endpoint = new Uri(string.IsNullOrEmpty(configured)
                ? $"https://{signingName}.{region.SystemName}.{region.PartitionDnsSuffix}/"
                : configured.TrimEnd('/') + "/");
            _http = new HttpClient(new SigV4SigningHandler(new BasicAWSCredentials(accessKeyId, secretAccessKey), region, signingName, new HttpClientHandler()));
        }

        /// <summary>Query protocol: form POST of Action, Version and the request's members; XML answer.</summary>
        protected async Task<T> QueryAsync<T>(string action, string version, object request, CancellationToken cancellationToken)
        {
            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Action", action),
                new KeyValuePair<string, string>("Version", version)
            };
            WriteQuery(form, string.Empty, request);
            var body = await SendAsync(new HttpRequestMessage(HttpMethod.Post, _endpoint) { Content = new FormUrlEncodedContent(form) }, cancellationToken).ConfigureAwait(false);
            var result = XDocument.Parse(body).Root.Elements().FirstOrDefault(e => e.Name.LocalName == action + "Result");
            return (T)ReadXml(typeof(T), result);
        }

        /// <summary>JSON protocol: POST of the request as JSON, the operation named in X-Amz-Target.</summary>
        protected async Task<T> JsonAsync<T>(string target, object request, CancellationToken cancellationToken)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, _endpoint)
            {
                Content = new StringContent(JsonConvert.SerializeObject(request, RequestSettings), Encoding.UTF8, "application/x-amz-json-1.1")
            };
            message.Headers.Add("X-Amz-Target", target);
            var body = await SendAsync(message, cancellationToken).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(body, ResponseSettings);
        }

        /// <summary>REST-JSON protocol: GET of a resource path; JSON answer.</summary>
        protected async Task<T> RestGetAsync<T>(string pathAndQuery, CancellationToken cancellationToken, params (string Name, string Value)[] headers)
        {
            var message = new HttpRequestMessage(HttpMethod.Get, new Uri(_endpoint, pathAndQuery.TrimStart('/')));
            foreach (var header in headers)
                message.Headers.Add(header.Name, header.Value);
            var body = await SendAsync(message, cancellationToken).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(body, ResponseSettings);
        }

        protected static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);

        private async Task<string> SendAsync(HttpRequestMessage message, CancellationToken cancellationToken)
        {
            using (message)
            using (var response = await _http.SendAsync(message, cancellationToken).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw ToServiceException(response, body);
                return body;
            }
        }

        private static AmazonServiceException ToServiceException(HttpResponseMessage response, string body)
        {
            string code = null, message = body;
            if (response.Headers.TryGetValues("x-amzn-ErrorType", out var types))
                code = types.First();
            try
            {
                if (body.TrimStart().StartsWith("<", StringComparison.Ordinal))
                {
                    var error = XDocument.Parse(body).Descendants().FirstOrDefault(e => e.Name.LocalName == "Error");
                    code = error?.Elements().FirstOrDefault(e => e.Name.LocalName == "Code")?.Value ?? code;
                    message = error?.Elements().FirstOrDefault(e => e.Name.LocalName == "Message")?.Value ?? message;
                }
                else if (body.TrimStart().StartsWith("{", StringComparison.Ordinal))
                {
                    var json = JObject.Parse(body);
                    code = (string)(json["__type"] ?? json["code"] ?? json["Code"]) ?? code;
                    message = (string)(json["message"] ?? json["Message"]) ?? message;
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is System.Xml.XmlException)
            {
            }

            code = code?.Split(':')[0].Split('#').Last();
            var errorType = (int)response.StatusCode >= 500 ? ErrorType.Receiver : ErrorType.Sender;
            return new AmazonServiceException(message, errorType, code, null, response.StatusCode);
        }

        private static void WriteQuery(List<KeyValuePair<string, string>> form, string prefix, object value)
        {
            if (value == null)
                return;
            foreach (var property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var item = property.GetValue(value);
                if (item == null)
                    continue;
                var name = prefix + (property.PropertyType == typeof(DateTime) && property.Name.EndsWith("Utc", StringComparison.Ordinal)
                    ? property.Name.Substring(0, property.Name.Length - 3)
                    : property.Name);
                if (item is IList list)
                {
                    var member = property.GetCustomAttribute<QueryListAttribute>()?.MemberName ?? "member";
                    for (var i = 0; i < list.Count; i++)
                        WriteQueryValue(form, $"{name}.{member}.{i + 1}", list[i]);
                }
                else
                {
                    WriteQueryValue(form, name, item);
                }
            }
        }

        private static void WriteQueryValue(List<KeyValuePair<string, string>> form, string name, object item)
        {
            var text = ToText(item);
            if (text != null)
                form.Add(new KeyValuePair<string, string>(name, text));
            else
                WriteQuery(form, name + ".", item);
        }

        private static string ToText(object item)
        {
            switch (item)
            {
                case string s: return s;
                case ConstantClass c: return c.Value;
                case bool b: return b ? "true" : "false";
                case DateTime d: return d.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        private static object ReadXml(Type type, XElement element)
        {
            if (element == null)
                return Activator.CreateInstance(type);
            if (IsScalar(type))
                return ParseScalar(type, element.Value);
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                var itemType = type.GetGenericArguments()[0];
                foreach (var child in element.Elements())
                    list.Add(ReadXml(itemType, child));
                return list;
            }

            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
            {
                var child = element.Elements().FirstOrDefault(e => e.Name.LocalName == property.Name);
                if (child != null)
                    property.SetValue(result, ReadXml(property.PropertyType, child));
            }
            return result;
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || typeof(ConstantClass).IsAssignableFrom(type);
        }

        private static object ParseScalar(Type type, string text)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
                return text;
            if (typeof(ConstantClass).IsAssignableFrom(type))
                return Activator.CreateInstance(type, text);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _http.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>Reads and writes the SDK's string constants (ConstantClass) as plain JSON strings.</summary>
        private sealed class ConstantClassConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(ConstantClass).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.TokenType == JsonToken.Null ? null : Activator.CreateInstance(objectType, Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(((ConstantClass)value).Value);
            }
        }

        /// <summary>
        /// The configuration AmazonServiceClient's constructor needs; requests do not go through the SDK's
        /// pipeline, so it names the region and service only.
        /// </summary>
        private sealed class StandInConfig : ClientConfig
        {
            private readonly string _serviceName;

            public StandInConfig(RegionEndpoint region, string serviceName)
                : base(new DefaultConfigurationProvider(new IDefaultConfiguration[] { new DefaultConfiguration { Name = DefaultConfigurationMode.Standard, RetryMode = RequestRetryMode.Standard } }))
            {
                _serviceName = serviceName;
                RegionEndpoint = region;
            }

            public override string RegionEndpointServiceName => _serviceName;

            public override string ServiceVersion => string.Empty;

            public override string UserAgent => "aws-sdk-standin";

            public override Endpoint DetermineServiceOperationEndpoint(ServiceOperationEndpointParameters parameters)
            {
                return new Endpoint(ServiceURL);
            }
        }
    }
}
