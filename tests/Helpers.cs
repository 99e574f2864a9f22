using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
	/// <summary>Marks a module initializer, which net48 has no attribute for.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace Tests
{
	/// <summary>All window work runs on one thread with a message loop, as in the program.</summary>
	public static class Ui
	{
		private static Control host;

		static Ui()
		{
			ManualResetEvent ready = new ManualResetEvent(false);
			Control control = null;
			Thread thread = new Thread(() => {
				control = new Control();
				IntPtr handle = control.Handle;
				ready.Set();
				// Application.Exit (the program's Exit) ends a loop; the next one takes over.
				while (true)
					Application.Run();
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			ready.WaitOne();
			host = control;
		}

		public static T Run<T>(Func<T> f) { return (T)host.Invoke(f); }
		public static void Run(Action a) { host.Invoke(a); }

		/// <summary>On the UI thread: runs whileOpen once, inside the modal loop of the next visible T.</summary>
		public static System.Windows.Forms.Timer WhenOpen<T>(Action<T> whileOpen) where T : Form
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += (s, e) => {
				foreach (Form f in Application.OpenForms)
					if (f is T && f.Visible) {
						timer.Stop();
						whileOpen((T)f);
						return;
					}
			};
			timer.Start();
			return timer;
		}

		/// <summary>Runs open (which shows a modal dialog) and, inside the dialog, whileOpen.</summary>
		public static void WithDialog<T>(Action open, Action<T> whileOpen) where T : Form
		{
			Run(() => {
				System.Windows.Forms.Timer timer = WhenOpen(whileOpen);
				open();
				timer.Dispose();
			});
		}

		public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			do {
				if (Run(condition))
					return true;
				Thread.Sleep(50);
			} while (DateTime.Now < end);
			return false;
		}
	}

	public static class Priv
	{
		private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

		private static FieldInfo Field(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, All);
				if (f != null)
					return f;
			}
			throw new MissingFieldException(name);
		}

		public static T Get<T>(object o, string name) { return (T)Field(o, name).GetValue(o); }
		public static void Set(object o, string name, object value) { Field(o, name).SetValue(o, value); }

		public static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length == args.Length)
						return m.Invoke(o, args);
			}
			throw new MissingMethodException(name);
		}

		public static string Text(object form, string control)
		{
			return Get<Control>(form, control).Text;
		}
	}

	public static class Repo
	{
		public static readonly string Root = Find();
		/// <summary>This run's own empty folder, named by the run settings (see Tests.csproj).</summary>
		public static readonly string RunFolder = Environment.GetEnvironmentVariable("TEST_RUN_FOLDER");

		/// <summary>Runs as the tests are loaded: the run's folder goes when they are done.</summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RemoveRunFolderAtEnd()
		{
			AppDomain.CurrentDomain.DomainUnload += (s, e) => { if (Directory.Exists(RunFolder)) Directory.Delete(RunFolder, true); };
		}

		public static string NewFolder(string name)
		{
			string dir = Path.Combine(RunFolder, name);
			Directory.CreateDirectory(dir);
			return dir;
		}

		private static string Find()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "NotifyTunes.slnx")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}
	}

	/// <summary>A stand-in process (the iTunes player or the update server), with its console.</summary>
	public class StandInProcess : IDisposable
	{
		private Process process;
		private List<string> lines = new List<string>();

		public StandInProcess(string exe, string arguments, string readyText)
		{
			ProcessStartInfo info = new ProcessStartInfo(exe, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
			process.BeginOutputReadLine();
			if (!WaitForLine(readyText)) {
				process.Kill();
				Assert.Fail("stand-in did not start: " + exe);
			}
		}

		/// <summary>The iTunes stand-in on the sample library, started through an executable named iTunes.</summary>
		public static StandInProcess ITunes()
		{
			string port = Repo.FreePort().ToString();
			Environment.SetEnvironmentVariable("ITUNES_STANDIN_PORT", port);
			string bin = Path.Combine(Repo.Root, "stubs/iTunes/Player/bin/Debug/net48");
			if (!File.Exists(Path.Combine(bin, "iTunes")))
				File.Copy("/usr/bin/mono-sgen", Path.Combine(bin, "iTunes"));
			return new StandInProcess(Path.Combine(bin, "iTunes"),
				Path.Combine(bin, "iTunes.exe") + " " + Path.Combine(Repo.Root, "stubs/iTunes/sample/library.txt"), "ready");
		}

		public static StandInProcess UpdateServer(string folder, int port)
		{
			return new StandInProcess("mono", Path.Combine(Repo.Root, "stubs/UpdateServer/bin/Debug/net48/UpdateServer.exe") + " " + folder + " " + port, "serving");
		}

		public void Send(string command)
		{
			process.StandardInput.WriteLine(command);
			process.StandardInput.Flush();
		}

		public int Count { get { lock (lines) return lines.Count; } }

		/// <summary>Waits for a line holding text, after line number from.</summary>
		public bool WaitForLine(string text, int from = 0, int milliseconds = 10000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			do {
				lock (lines)
					for (int i = from; i < lines.Count; i++)
						if (lines[i].Contains(text))
							return true;
				Thread.Sleep(50);
			} while (DateTime.Now < end);
			return false;
		}

		/// <summary>Sends a command and returns the lines printed in the next moment.</summary>
		public string Ask(string command, string until)
		{
			int mark = Count;
			Send(command);
			WaitForLine(until, mark);
			Thread.Sleep(200);
			lock (lines)
				return string.Join("\n", lines.GetRange(mark, lines.Count - mark).ToArray());
		}

		public bool HasExited { get { return process.HasExited; } }

		public void Dispose()
		{
			if (!process.HasExited) {
				// The iTunes stand-in takes quit; the update server is simply stopped.
				Send("quit");
				if (!process.WaitForExit(process.StartInfo.FileName == "mono" ? 0 : 5000))
					process.Kill();
			}
		}
	}
}
