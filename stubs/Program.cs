// STAND-IN, not the maker's servers: a small HTTP proxy on 127.0.0.1 that plays the update server
// (support2.belsano.example) and the licence server (support.belsano.example) for the tests and the
// example. Live update reaches it through its own [Internet] proxyname setting in program.ini. It
// answers CONNECT, speaks TLS inside the tunnel with a certificate for both host names (signed by
// the test CA that scripts/setup.sh makes and trusts), serves the files of one folder by the
// requested file name (404 where there is none) and refuses every licensefiles/ request: no licence
// file is ever handed out.
//
// Usage: UpdateServerStub <port, 0 for any> <folder> <certificate.pem> <key.pem>
// It prints the port it listens on as its first line.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace UpdateServerStub
{
    public static class Program
    {
        private const string LicenseServer = "support.belsano.example";

        public static async Task Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = Path.GetFullPath(args[1]);
            X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(args[2], args[3]);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();

            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client, folder, certificate));
            }
        }

        private static async Task Serve(TcpClient client, string folder, X509Certificate2 certificate)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    string[] request = (await ReadHead(stream)).Split(' ');
                    if (request.Length < 2)
                    {
                        return;
                    }

                    if (request[0] == "CONNECT")
                    {
                        string host = request[1].Split(':')[0];
                        await Send(stream, "HTTP/1.1 200 Connection established\r\n\r\n", null);
                        using (SslStream tls = new SslStream(stream))
                        {
                            await tls.AuthenticateAsServerAsync(certificate);
                            string[] inner = (await ReadHead(tls)).Split(' ');
                            await Answer(tls, host, inner.Length > 1 ? inner[1] : "/", folder);
                        }
                    }
                    else
                    {
                        // a plain proxy request names the whole address
                        Uri address = new Uri(request[1]);
                        await Answer(stream, address.Host, address.AbsolutePath, folder);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        private static async Task Answer(Stream stream, string host, string path, string folder)
        {
            string fileName = Path.GetFileName(Uri.UnescapeDataString(path.Split('?')[0]));
            string file = Path.Combine(folder, fileName);
            bool refused = host.Equals(LicenseServer, StringComparison.OrdinalIgnoreCase) || path.StartsWith("/licensefiles/", StringComparison.OrdinalIgnoreCase);

            if (refused || fileName.Length == 0 || !File.Exists(file))
            {
                Console.Error.WriteLine("404 " + host + path);
                await Send(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n", null);
                return;
            }

            byte[] body = File.ReadAllBytes(file);
            Console.Error.WriteLine("200 " + host + path);
            await Send(stream, "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n", body);
        }

        private static async Task Send(Stream stream, string head, byte[] body)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(head);
            await stream.WriteAsync(bytes, 0, bytes.Length);
            if (body != null)
            {
                await stream.WriteAsync(body, 0, body.Length);
            }
            await stream.FlushAsync();
        }

        /// <summary>
        /// Reads up to the blank line that ends a request's head and returns its first line.
        /// </summary>
        private static async Task<string> ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            byte[] one = new byte[1];
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                if (await stream.ReadAsync(one, 0, 1) == 0)
                {
                    break;
                }
                head.Append((char)one[0]);
            }
            string text = head.ToString();
            int end = text.IndexOf("\r\n");
            return end < 0 ? text : text.Substring(0, end);
        }
    }
}
