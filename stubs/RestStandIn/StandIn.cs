// Stand-in for the REST and SOAP servers the collectors talk to (storage arrays, backup appliances, cloud
// and upload APIs). A small Kestrel server on 127.0.0.1, http or https, answering from a fixture folder;
// it computes nothing. Tests start it in-process (StandIn.StartAsync) or as a program (Program.cs).
//
// Arguments: --fixtures DIR (required), --port N (0 = a free port), --https, --ca DIR (default
// $GARTATRO_TEST_CA_DIR: ca.crt + ca.key), --host NAME (repeatable), --user U --password P.
//
// Fixtures: `METHOD /a/b?q` answers with DIR/METHOD/a/b?q (the query-specific file, any '/' in the query
// written %2F), else DIR/METHOD/a/b; each name may carry .json or .xml; a path that is a folder answers from
// its `index`. Beside a fixture, NAME.status holds another status code and NAME.headers holds `Header: value`
// lines (cookies, CSRF tokens...). A .status or .headers file alone answers with an empty body. No fixture: 404.
// SOAP: a POST whose body is a SOAP Envelope answers first from DIR/POST/a/b/<first element in the Body>.
// https: a server certificate signed by the test CA, naming IP 127.0.0.1, localhost and every --host.
// --user/--password: a Basic Authorization header must carry them; a request with neither an Authorization
// header nor a cookie gets 401 with a Basic challenge; other schemes (Bearer, session cookies) pass.
// --record DIR: every request's body is saved as DIR/NNNN.body (0001.. in arrival order), its headers as
// DIR/NNNN.headers (`Name: value` lines) and `NNNN METHOD /path?query` is appended to DIR/requests.txt,
// so a test can check what was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace RestStandIn
{
    public sealed class StandIn : IAsyncDisposable
    {
        private readonly WebApplication _app;
        private readonly string _fixtures;
        private readonly string _user;
        private readonly string _password;
        private readonly string _record;
        private int _recorded;
        private readonly object _recordLock = new object();

        public Uri BaseAddress { get; private set; }
        public int Port => BaseAddress.Port;

        private StandIn(WebApplication app, string fixtures, string user, string password, string record)
        {
            _app = app;
            _fixtures = fixtures;
            _user = user;
            _password = password;
            _record = record;
        }

        public static async Task<StandIn> StartAsync(params string[] args)
        {
            string fixtures = null, caDir = null, user = null, password = null, record = null;
            int port = 0;
            bool https = false;
            var hosts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
                switch (args[i])
                {
                    case "--fixtures": fixtures = Path.GetFullPath(Next()); break;
                    case "--port": port = int.Parse(Next()); break;
                    case "--https": https = true; break;
                    case "--ca": caDir = Next(); break;
                    case "--host": hosts.Add(Next()); break;
                    case "--user": user = Next(); break;
                    case "--password": password = Next(); break;
                    case "--record": record = Directory.CreateDirectory(Next()).FullName; break;
                    default: throw new ArgumentException("unknown argument " + args[i] + Usage);
                }
            }
            if (fixtures == null) throw new ArgumentException("--fixtures DIR is required" + Usage);
            X509Certificate2 certificate = https ? MintCertificate(caDir ?? Environment.GetEnvironmentVariable("GARTATRO_TEST_CA_DIR"), hosts) : null;

            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseKestrelCore().ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => { if (certificate != null) l.UseHttps(certificate); }));
            var app = builder.Build();
            var standIn = new StandIn(app, fixtures, user, password, record);
            app.Run(standIn.Answer);
            await app.StartAsync();
            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            standIn.BaseAddress = new Uri(address.TrimEnd('/') + "/");
            return standIn;
        }

        private const string Usage = "\nusage: RestStandIn --fixtures DIR [--port N] [--https [--ca DIR] [--host NAME]...] [--user U --password P] [--record DIR]";

        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        private async Task Answer(HttpContext context)
        {
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;
            if (_record != null) await RecordAsync(request);
            if (_user != null && !Authorized(request))
            {
                response.StatusCode = 401;
                response.Headers["WWW-Authenticate"] = "Basic realm=\"RestStandIn\"";
                Log(request, "401 (credentials)");
                return;
            }

            string[] segments = (request.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Any(s => s == ".." || s == "." || s.Contains('\\')))
            {
                response.StatusCode = 404;
                return;
            }
            string path = Path.Combine(new[] { _fixtures, request.Method }.Concat(segments).ToArray());

            var candidates = new List<string>();
            string soapMediaType = null;
            string soapElement = request.Method == "POST" ? await SoapBodyElementAsync(request) : null;
            if (soapElement != null)
            {
                candidates.Add(Path.Combine(path, soapElement));
                soapMediaType = request.ContentType?.Split(';')[0].Trim() ?? "text/xml";
            }
            string plain = Directory.Exists(path) ? Path.Combine(path, "index") : path;
            if (request.QueryString.HasValue) candidates.Add(plain + request.QueryString.Value.Replace("/", "%2F"));
            candidates.Add(plain);

            foreach (string name in candidates)
            {
                string body = new[] { name, name + ".json", name + ".xml" }.FirstOrDefault(File.Exists);
                string status = name + ".status", headers = name + ".headers";
                if (body == null && !File.Exists(status) && !File.Exists(headers)) continue;

                response.StatusCode = File.Exists(status) ? int.Parse(File.ReadAllText(status).Trim()) : 200;
                if (File.Exists(headers))
                {
                    foreach (string line in File.ReadAllLines(headers))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) response.Headers.Append(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                    }
                }
                Log(request, response.StatusCode + " " + Path.GetRelativePath(_fixtures, body ?? status));
                if (body == null) return;
                byte[] content = await File.ReadAllBytesAsync(body);
                if (string.IsNullOrEmpty(response.ContentType)) response.ContentType = ContentType(body, content, soapMediaType);
                response.ContentLength = content.Length;
                if (request.Method != "HEAD") await response.Body.WriteAsync(content);
                return;
            }
            Log(request, "404 (no fixture " + Path.GetRelativePath(_fixtures, plain) + ")");
            response.StatusCode = 404;
        }

        private async Task RecordAsync(HttpRequest request)
        {
            request.EnableBuffering();
            var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            request.Body.Position = 0;
            lock (_recordLock)
            {
                string number = (++_recorded).ToString("D4");
                File.WriteAllBytes(Path.Combine(_record, number + ".body"), body.ToArray());
                File.WriteAllLines(Path.Combine(_record, number + ".headers"), request.Headers.Select(h => h.Key + ": " + h.Value));
                File.AppendAllText(Path.Combine(_record, "requests.txt"), number + " " + request.Method + " " + request.Path + request.QueryString + "\n");
            }
        }

        private bool Authorized(HttpRequest request)
        {
            string authorization = request.Headers["Authorization"].ToString();
            if (authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    return Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())) == _user + ":" + _password;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            return authorization.Length > 0 || request.Headers.ContainsKey("Cookie");
        }

        // The local name of the first element inside a SOAP Body, or null when the request is no SOAP call.
        private static async Task<string> SoapBodyElementAsync(HttpRequest request)
        {
            string text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
            if (!text.Contains("Envelope")) return null;
            try
            {
                XElement envelope = XDocument.Parse(text).Root;
                if (envelope?.Name.LocalName != "Envelope") return null;
                XElement body = envelope.Elements().FirstOrDefault(e => e.Name.LocalName == "Body");
                return body?.Elements().FirstOrDefault()?.Name.LocalName;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        private static string ContentType(string file, byte[] content, string soapMediaType)
        {
            string extension = Path.GetExtension(file);
            char first = Encoding.UTF8.GetString(content, 0, Math.Min(content.Length, 64)).TrimStart('\uFEFF', ' ', '\r', '\n', '\t').FirstOrDefault();
            if (extension == ".json" || (extension != ".xml" && (first == '{' || first == '['))) return "application/json; charset=utf-8";
            if (extension == ".xml" || first == '<') return (soapMediaType ?? "application/xml") + "; charset=utf-8";
            return "text/plain; charset=utf-8";
        }

        private static void Log(HttpRequest request, string outcome) =>
            Console.WriteLine("RestStandIn: " + request.Method + " " + request.Path + request.QueryString + " -> " + outcome);

        /// <summary>
        /// Copies the fixture tree <paramref name="from"/> to <paramref name="to"/> (for --fixtures), for a test that
        /// changes or removes a file of the copy; returns <paramref name="to"/>.
        /// </summary>
        public static string CopyFixtures(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return to;
        }

        /// <summary>
        /// Makes a CA (ca.crt, ca.key) in <paramref name="folder"/> that this machine does not trust, for --ca:
        /// a server certificate minted from it fails the system's certificate checks.
        /// </summary>
        public static string UntrustedCa(string folder)
        {
            var caDir = Directory.CreateDirectory(folder).FullName;
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=Untrusted test CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            using var ca = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            File.WriteAllText(Path.Combine(caDir, "ca.crt"), ca.ExportCertificatePem());
            File.WriteAllText(Path.Combine(caDir, "ca.key"), key.ExportPkcs8PrivateKeyPem());
            return caDir;
        }

        // A server certificate for 127.0.0.1, localhost and the given host names, signed by the test CA.
        private static X509Certificate2 MintCertificate(string caDir, List<string> hosts)
        {
            if (string.IsNullOrEmpty(caDir)) throw new ArgumentException("--https needs --ca DIR or GARTATRO_TEST_CA_DIR (see .ci/env.sh)");
            using X509Certificate2 ca = X509Certificate2.CreateFromPemFile(Path.Combine(caDir, "ca.crt"), Path.Combine(caDir, "ca.key"));
            RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + hosts.DefaultIfEmpty("localhost").First(), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            foreach (string host in hosts)
            {
                if (IPAddress.TryParse(host, out IPAddress ip)) names.AddIpAddress(ip);
                else names.AddDnsName(host);
            }
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
            byte[] serial = RandomNumberGenerator.GetBytes(16);
            serial[0] &= 0x7f;
            using X509Certificate2 certificate = request.Create(ca, new[] { DateTimeOffset.UtcNow.AddMinutes(-5), ca.NotBefore }.Max(), new[] { DateTimeOffset.UtcNow.AddDays(30), ca.NotAfter }.Min(), serial);
            return certificate.CopyWithPrivateKey(key);
        }
    }
}
