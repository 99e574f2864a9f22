// Stand-in for the publisher's update server that VersionChecker asks for
// http://www.solrenex.example/versioncheck/<product>.xml. It answers GET /versioncheck/NAME.xml
// with the file NAME.xml from the folder it is given (404 when there is none), also when the
// request comes as a proxy request carrying the whole URL (the program is pointed at it with
// http_proxy). Listens on 127.0.0.1 only: a plain socket, since this platform's HttpListener
// bound to 127.0.0.1 refuses requests for other hosts. Usage: UpdateServer.exe FOLDER [PORT]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace UpdateServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: UpdateServer.exe FOLDER [PORT]");
				return 2;
			}
			string folder = Path.GetFullPath(args[0]);
			int port = args.Length > 1 ? int.Parse(args[1]) : 28291;
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("update server stand-in serving {0} on port {1}", folder, port);
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					// Request line: METHOD TARGET VERSION, the target a path or a whole URL.
					string[] request = (reader.ReadLine() ?? "").Split(' ');
					while (!string.IsNullOrEmpty(reader.ReadLine()))
					{
					}
					Uri url = new Uri(new Uri("http://127.0.0.1:" + port), request.Length > 1 ? request[1] : "/");
					Match name = Regex.Match(url.AbsolutePath, "^/versioncheck/([A-Za-z0-9_.-]+\\.xml)$");
					string file = name.Success ? Path.Combine(folder, name.Groups[1].Value) : null;
					bool found = request[0] == "GET" && file != null && File.Exists(file);
					byte[] body = found ? File.ReadAllBytes(file) : new byte[0];
					byte[] head = Encoding.ASCII.GetBytes(string.Format(
						"HTTP/1.0 {0}\r\nContent-Type: text/xml\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
						found ? "200 OK" : "404 Not Found", body.Length));
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
					Console.WriteLine("{0} {1} -> {2}", request[0], url, found ? 200 : 404);
				}
			}
		}
	}
}
