// Stand-in for the publisher's update server that VersionChecker asks for
// http://www.solrenex.example/versioncheck/<product>.xml. It answers GET /versioncheck/NAME.xml
// with the file NAME.xml from the folder it is given (404 when there is none), also when the
// request comes as a proxy request carrying the whole URL (the program is pointed at it with
// http_proxy). Listens on 127.0.0.1 only. Usage: UpdateServer.exe FOLDER [PORT]
using System;
using System.IO;
using System.Net;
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
			string port = args.Length > 1 ? args[1] : "28291";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://*:" + port + "/");
			listener.Start();
			Console.WriteLine("update server stand-in serving {0} on port {1}", folder, port);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				HttpListenerResponse response = context.Response;
				Match name = Regex.Match(context.Request.Url.AbsolutePath, "^/versioncheck/([A-Za-z0-9_.-]+\\.xml)$");
				string file = name.Success ? Path.Combine(folder, name.Groups[1].Value) : null;
				if (context.Request.HttpMethod == "GET" && file != null && File.Exists(file))
				{
					byte[] body = File.ReadAllBytes(file);
					response.ContentType = "text/xml";
					response.ContentLength64 = body.Length;
					response.OutputStream.Write(body, 0, body.Length);
				}
				else
				{
					response.StatusCode = 404;
				}
				Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url, response.StatusCode);
				response.Close();
			}
		}
	}
}
