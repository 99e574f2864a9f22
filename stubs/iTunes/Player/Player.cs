// Stand-in iTunes player program. It holds a library loaded from the file named on its command
// line, serves itself to the tray program through .NET Remoting (see iTunesLib/iTunesAppClass.cs)
// and takes typed commands on its console: play [N], pause, stop, next, prev, list, lock, unlock,
// quit. Events go out in order on one thread of their own, outside any lock, as COM events would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using iTunesLib;

namespace iTunesStandIn
{
	public class Player : StandInObject, iTunesApp
	{
		private readonly object stateLock = new object();
		private List<Track> tracks = new List<Track>();
		private Source library = new Source();
		private int current = -1;
		private bool playing;
		private bool locked;
		private Dictionary<string, List<Delegate>> sinks = new Dictionary<string, List<Delegate>>();
		private BlockingCollection<Action> events = new BlockingCollection<Action>();
		private Thread dispatcher;

		public Player(string libraryFile)
		{
			Playlist all = new Playlist { Name = "Library", Kind = ITPlaylistKind.ITPlaylistKindLibrary };
			library.Lists.Add(all);
			string folder = Path.GetDirectoryName(Path.GetFullPath(libraryFile));
			// Lines: track|kind|name|artist|album|genre|year|rating|location or url|artwork|stream title|stream url
			//        playlist|name|user, smart or a special kind|track numbers separated by commas
			foreach (string line in File.ReadAllLines(libraryFile))
			{
				string[] f = line.Split('|');
				if (f[0] == "track")
				{
					ITTrackKind kind = (ITTrackKind)Enum.Parse(typeof(ITTrackKind), "ITTrackKind" + f[1], true);
					Track t = new Track { Kind = kind, Name = f[2], Artist = f[3], Album = f[4], Genre = f[5],
						Year = int.Parse(f[6]), Playlist = all, StreamTitle = f[10], StreamURL = f[11] };
					t.rating = int.Parse(f[7]);
					if (kind == ITTrackKind.ITTrackKindURL)
						t.URL = f[8];
					else
						t.Location = f[8];
					if (f[9].Length > 0)
						t.ArtworkPath = Path.Combine(folder, f[9]);
					tracks.Add(t);
					all.Items.Add(t);
				}
				else if (f[0] == "playlist")
				{
					Playlist p = new Playlist { Name = f[1], Kind = ITPlaylistKind.ITPlaylistKindUser, Smart = f[2] == "smart" };
					if (f[2] != "user" && f[2] != "smart")
						p.SpecialKind = (ITUserPlaylistSpecialKind)Enum.Parse(typeof(ITUserPlaylistSpecialKind), "ITUserPlaylistSpecialKind" + f[2], true);
					foreach (string n in f[3].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						p.Items.Add(tracks[int.Parse(n) - 1]);
					library.Lists.Add(p);
				}
			}
			dispatcher = new Thread(() => { foreach (Action a in events.GetConsumingEnumerable()) a(); }) { IsBackground = true };
			dispatcher.Start();
		}

		#region Events
		private void Subscribe(string name, Delegate d)
		{
			lock (sinks)
			{
				if (!sinks.ContainsKey(name))
					sinks[name] = new List<Delegate>();
				sinks[name].Add(d);
			}
		}

		private void Unsubscribe(string name, Delegate d)
		{
			lock (sinks)
				if (sinks.ContainsKey(name))
					sinks[name].RemoveAll(s => ReferenceEquals(s.Target, d.Target) && s.Method == d.Method);
		}

		// Queues the event for the dispatcher thread.
		private void Fire(string name, params object[] args)
		{
			events.Add(() => {
				Delegate[] targets;
				lock (sinks)
					targets = sinks.ContainsKey(name) ? sinks[name].ToArray() : new Delegate[0];
				Console.WriteLine("event {0} to {1} sink(s)", name, targets.Length);
				foreach (Delegate d in targets)
				{
					try {
						d.DynamicInvoke(args);
					} catch (System.Reflection.TargetInvocationException e) {
						// A handler's own error goes no further, as with COM events; a sink that
						// cannot be reached any more is dropped.
						Console.WriteLine("sink raised {0}", e.InnerException.GetType().Name);
						if (e.InnerException is RemotingException || e.InnerException is System.Net.Sockets.SocketException)
							lock (sinks)
								sinks[name].Remove(d);
					}
				}
			});
		}

		public event _IiTunesEvents_OnPlayerPlayEventEventHandler OnPlayerPlayEvent
		{ add { Subscribe("play", value); } remove { Unsubscribe("play", value); } }
		public event _IiTunesEvents_OnPlayerStopEventEventHandler OnPlayerStopEvent
		{ add { Subscribe("stop", value); } remove { Unsubscribe("stop", value); } }
		public event _IiTunesEvents_OnQuittingEventEventHandler OnQuittingEvent
		{ add { Subscribe("quitting", value); } remove { Unsubscribe("quitting", value); } }
		public event _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler OnAboutToPromptUserToQuitEvent
		{ add { Subscribe("abouttoquit", value); } remove { Unsubscribe("abouttoquit", value); } }
		public event _IiTunesEvents_OnCOMCallsEnabledEventEventHandler OnCOMCallsEnabledEvent
		{ add { Subscribe("comenabled", value); } remove { Unsubscribe("comenabled", value); } }
		public event _IiTunesEvents_OnCOMCallsDisabledEventEventHandler OnCOMCallsDisabledEvent
		{ add { Subscribe("comdisabled", value); } remove { Unsubscribe("comdisabled", value); } }
		#endregion

		#region Player state
		private void CheckAllowed(string call)
		{
			if (locked)
			{
				Console.WriteLine("refused {0}: COM calls are disabled", call);
				// This throws InvalidOperationException, while iTunes rejects calls with a
				// COMException when COM calls are disabled.
				throw new InvalidOperationException("COM calls are disabled");
			}
		}

		private Track Current
		{
			get { lock (stateLock) return current < 0 ? null : tracks[current]; }
		}

		// Starts the current track (or track N, from its beginning) and reports it.
		public void PlayTrack(int number)
		{
			lock (stateLock)
			{
				if (number > 0)
					current = number - 1;
				else if (playing)
					return;
				if (current < 0)
					current = 0;
				playing = true;
			}
			Console.WriteLine("playing {0}. {1}", current + 1, Current.Name);
			Fire("play", Current);
		}

		public void StopTrack()
		{
			lock (stateLock)
			{
				if (current < 0)
					return;
				playing = false;
			}
			Console.WriteLine("stopped");
			Fire("stop", Current);
		}

		public void Move(int step)
		{
			bool report;
			lock (stateLock)
			{
				current = ((current < 0 ? 0 : current) + step + tracks.Count) % tracks.Count;
				report = playing;
			}
			Console.WriteLine("current {0}. {1}", current + 1, Current.Name);
			if (report)
				Fire("play", Current);
		}

		public void SetLocked(bool value)
		{
			locked = value;
			Console.WriteLine(value ? "COM calls disabled" : "COM calls enabled");
			if (value)
				Fire("comdisabled", ITCOMDisabledReason.ITCOMDisabledReasonDialog);
			else
				Fire("comenabled");
		}

		public void Quit()
		{
			Fire("abouttoquit");
			Fire("quitting");
			events.CompleteAdding();
			dispatcher.Join();
		}

		public void List()
		{
			Console.WriteLine("Tracks:");
			for (int i = 0; i < tracks.Count; i++)
			{
				Track t = tracks[i];
				Console.WriteLine("  {0}. [{1}] {2} - {3} ({4}) rating {5}{6}", i + 1, t.Kind.ToString().Substring(11),
					t.Name, t.Artist, t.Album, t.Rating, i == current ? (playing ? " <playing>" : " <current>") : "");
			}
			Console.WriteLine("Playlists:");
			lock (library.Lists)
				foreach (Playlist p in library.Lists)
					lock (p.Items)
						Console.WriteLine("  {0} [{1}{2}{3}]: {4}", p.Name, p.Kind.ToString().Substring(14), p.Smart ? ", smart" : "",
							p.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone ? "" : ", " + p.SpecialKind.ToString().Substring(25),
							string.Join(", ", p.Items.ConvertAll(t => t.Name).ToArray()));
		}
		#endregion

		#region iTunesApp, as the tray program calls it
		public ITPlayerState PlayerState
		{
			get
			{
				CheckAllowed("PlayerState");
				return playing ? ITPlayerState.ITPlayerStatePlaying : ITPlayerState.ITPlayerStateStopped;
			}
		}

		public void Play() { CheckAllowed("Play"); PlayTrack(0); }
		public void Pause() { CheckAllowed("Pause"); StopTrack(); }
		public void NextTrack() { CheckAllowed("NextTrack"); Move(1); }
		public void PreviousTrack() { CheckAllowed("PreviousTrack"); Move(-1); }

		public IITTrack CurrentTrack
		{
			get { CheckAllowed("CurrentTrack"); return Current; }
		}

		public string CurrentStreamTitle
		{
			get
			{
				CheckAllowed("CurrentStreamTitle");
				Track t = Current;
				return (t != null && playing && t.Kind == ITTrackKind.ITTrackKindURL) ? t.StreamTitle : "";
			}
		}

		public string CurrentStreamURL
		{
			get
			{
				CheckAllowed("CurrentStreamURL");
				Track t = Current;
				return (t != null && playing && t.Kind == ITTrackKind.ITTrackKindURL) ? t.StreamURL : "";
			}
		}

		public IITSource LibrarySource
		{
			get { CheckAllowed("LibrarySource"); return library; }
		}

		public IITPlaylist CreatePlaylistInSource(string playlistName, ref object iSource)
		{
			CheckAllowed("CreatePlaylistInSource");
			Playlist p = new Playlist { Name = playlistName, Kind = ITPlaylistKind.ITPlaylistKindUser };
			Source source = (Source)iSource;
			lock (source.Lists)
				source.Lists.Add(p);
			Console.WriteLine("created playlist '{0}'", playlistName);
			return p;
		}

		public string Version
		{
			// This is a fixed string, while iTunes reports its installed version.
			get { CheckAllowed("Version"); return "7.0.0.70 (stand-in)"; }
		}
		#endregion
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: iTunes LIBRARY-FILE");
				return 2;
			}
			Player player = new Player(args[0]);
			StandInChannel.Register(StandInChannel.Port);
			RemotingServices.Marshal(player, StandInChannel.ObjectUri);
			Console.WriteLine("iTunes stand-in ready on {0}", StandInChannel.Url);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] cmd = line.Trim().Split(' ');
				switch (cmd[0])
				{
					case "play": player.PlayTrack(cmd.Length > 1 ? int.Parse(cmd[1]) : 0); break;
					case "pause":
					case "stop": player.StopTrack(); break;
					case "next": player.Move(1); break;
					case "prev": player.Move(-1); break;
					case "list": player.List(); break;
					case "lock": player.SetLocked(true); break;
					case "unlock": player.SetLocked(false); break;
					case "quit": player.Quit(); return 0;
					case "": break;
					default: Console.WriteLine("commands: play [N], pause, stop, next, prev, list, lock, unlock, quit"); break;
				}
			}
			// No console left (started in the background): keep serving until killed.
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
