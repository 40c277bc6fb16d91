// Stands in for the servers the game talks to, on 127.0.0.1 only: the telemetry (Fluentd forward over TLS) endpoint,
// the news feed, and the external-address lookup.
//   dotnet run --project stubs/servers/LocalServices -- [httpPort=47880] [telemetryPort=47881] [certificateFile] [newsFolder]
// HTTP: GET /ip answers the caller's address; GET /news/<name> serves that file of the news folder (by default news/
// beside the server, copied from this project's news/), 404 where the folder has none. Telemetry: each MessagePack
// object received is logged with a running count. The self-signed certificate the endpoint uses is written (PEM) to
// certificateFile, which the game's telemetry settings name as the root to trust.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MsgPack;

int httpPort = args.Length > 0 ? int.Parse(args[0]) : 47880;
int telemetryPort = args.Length > 1 ? int.Parse(args[1]) : 47881;
string certFile = Path.GetFullPath(args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "local-services", "telemetry-root.pem"));
string newsFolder = Path.GetFullPath(args.Length > 3 ? args[3] : Path.Combine(AppContext.BaseDirectory, "news"));
int received = 0;

// Self-signed certificate for localhost / 127.0.0.1; only its public part is written out.
using RSA key = RSA.Create(2048);
var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var names = new SubjectAlternativeNameBuilder();
names.AddDnsName("localhost");
names.AddIpAddress(IPAddress.Loopback);
request.CertificateExtensions.Add(names.Build());
X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
Directory.CreateDirectory(Path.GetDirectoryName(certFile));
File.WriteAllText(certFile, certificate.ExportCertificatePem());

var http = new HttpListener();
http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
http.Start();
var telemetry = new TcpListener(IPAddress.Loopback, telemetryPort);
telemetry.Start();
Console.WriteLine("LocalServices: http://127.0.0.1:" + httpPort + "/ (ip, news), telemetry 127.0.0.1:" + telemetryPort + ", certificate " + certFile);

_ = Task.Run(async () =>
{
	while (true)
	{
		TcpClient client = await telemetry.AcceptTcpClientAsync();
		_ = Task.Run(() =>
		{
			try
			{
				using (client)
				using (var ssl = new SslStream(client.GetStream()))
				{
					ssl.AuthenticateAsServer(certificate);
					var unpacker = Unpacker.Create(ssl);
					for (MessagePackObject? message = unpacker.ReadItem(); message != null; message = unpacker.ReadItem())
						Console.WriteLine("telemetry #" + Interlocked.Increment(ref received) + ": " + message.Value);
				}
			}
			catch (Exception e) { Console.WriteLine("telemetry connection closed: " + e.Message); }
		});
	}
});

while (true)
{
	HttpListenerContext context = await http.GetContextAsync();
	string path = context.Request.Url.AbsolutePath;
	byte[] bytes = null;
	string type = "text/plain";
	string newsFile = path.StartsWith("/news/") ? Path.Combine(newsFolder, path.Substring(6)) : null;
	if (path == "/ip")
		bytes = Encoding.UTF8.GetBytes(context.Request.RemoteEndPoint.Address + "\n");
	else if (newsFile != null && File.Exists(newsFile))
		(bytes, type) = (File.ReadAllBytes(newsFile), newsFile.EndsWith(".xml") ? "application/xml" : "application/octet-stream");
	Console.WriteLine("http " + context.Request.HttpMethod + " " + path + " -> " + (bytes == null ? 404 : 200));
	context.Response.StatusCode = bytes == null ? 404 : 200;
	context.Response.ContentType = type;
	bytes ??= Encoding.UTF8.GetBytes("not found\n");
	context.Response.OutputStream.Write(bytes, 0, bytes.Length);
	context.Response.Close();
}
