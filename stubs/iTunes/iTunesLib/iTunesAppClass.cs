// Stand-in for iTunesLib.iTunesAppClass, the player object the tray program creates with new.
// Instead of starting COM it reaches the running stand-in player (stubs/iTunes/Player) through
// .NET Remoting on 127.0.0.1, forwards every call to it, and relays its events back as its own.
// The port is the setting ITUNES_STANDIN_PORT, shared by the player, the start command and tests.
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace iTunesLib
{
	public static class StandInChannel
	{
		public const string ObjectUri = "iTunesApp";
		private static bool registered;

		public static int Port
		{
			get
			{
				string value = Environment.GetEnvironmentVariable("ITUNES_STANDIN_PORT");
				return (value != null && value.Length > 0) ? int.Parse(value) : 28290;
			}
		}

		public static string Url
		{
			get { return "tcp://127.0.0.1:" + Port + "/" + ObjectUri; }
		}

		/// <summary>
		/// Registers one local-only channel for this process: the player listens on Port, a client
		/// on a free port of its own so that events can come back to it.
		/// </summary>
		public static void Register(int port)
		{
			if (registered)
				return;
			IDictionary props = new Hashtable();
			props["port"] = port;
			props["bindTo"] = "127.0.0.1";
			props["machineName"] = "127.0.0.1";
			props["name"] = "iTunesStandIn";
			BinaryServerFormatterSinkProvider server = new BinaryServerFormatterSinkProvider();
			server.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), server), false);
			registered = true;
		}
	}

	public class iTunesAppClass : MarshalByRefObject, iTunesApp
	{
		private iTunesApp player;

		public event _IiTunesEvents_OnPlayerPlayEventEventHandler OnPlayerPlayEvent;
		public event _IiTunesEvents_OnPlayerStopEventEventHandler OnPlayerStopEvent;
		public event _IiTunesEvents_OnQuittingEventEventHandler OnQuittingEvent;
		public event _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler OnAboutToPromptUserToQuitEvent;
		public event _IiTunesEvents_OnCOMCallsEnabledEventEventHandler OnCOMCallsEnabledEvent;
		public event _IiTunesEvents_OnCOMCallsDisabledEventEventHandler OnCOMCallsDisabledEvent;

		public iTunesAppClass()
		{
			StandInChannel.Register(0);
			player = (iTunesApp)Activator.GetObject(typeof(iTunesApp), StandInChannel.Url);
			// The first remote call: it fails here when no player is listening.
			player.OnPlayerPlayEvent += new _IiTunesEvents_OnPlayerPlayEventEventHandler(RelayPlay);
			player.OnPlayerStopEvent += new _IiTunesEvents_OnPlayerStopEventEventHandler(RelayStop);
			player.OnQuittingEvent += new _IiTunesEvents_OnQuittingEventEventHandler(RelayQuitting);
			player.OnAboutToPromptUserToQuitEvent += new _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler(RelayAboutToQuit);
			player.OnCOMCallsEnabledEvent += new _IiTunesEvents_OnCOMCallsEnabledEventEventHandler(RelayCOMEnabled);
			player.OnCOMCallsDisabledEvent += new _IiTunesEvents_OnCOMCallsDisabledEventEventHandler(RelayCOMDisabled);
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public ITPlayerState PlayerState { get { return player.PlayerState; } }
		public void Play() { player.Play(); }
		public void Pause() { player.Pause(); }
		public void NextTrack() { player.NextTrack(); }
		public void PreviousTrack() { player.PreviousTrack(); }
		public IITTrack CurrentTrack { get { return player.CurrentTrack; } }
		public string CurrentStreamTitle { get { return player.CurrentStreamTitle; } }
		public string CurrentStreamURL { get { return player.CurrentStreamURL; } }
		public IITSource LibrarySource { get { return player.LibrarySource; } }
		public string Version { get { return player.Version; } }

		public IITPlaylist CreatePlaylistInSource(string playlistName, ref object iSource)
		{
			return player.CreatePlaylistInSource(playlistName, ref iSource);
		}

		// The player calls these on a channel thread; each raises the matching event here.
		public void RelayPlay(object iTrack)
		{
			_IiTunesEvents_OnPlayerPlayEventEventHandler h = OnPlayerPlayEvent;
			if (h != null) h(iTrack);
		}

		public void RelayStop(object iTrack)
		{
			_IiTunesEvents_OnPlayerStopEventEventHandler h = OnPlayerStopEvent;
			if (h != null) h(iTrack);
		}

		public void RelayQuitting()
		{
			_IiTunesEvents_OnQuittingEventEventHandler h = OnQuittingEvent;
			if (h != null) h();
		}

		public void RelayAboutToQuit()
		{
			_IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler h = OnAboutToPromptUserToQuitEvent;
			if (h != null) h();
		}

		public void RelayCOMEnabled()
		{
			_IiTunesEvents_OnCOMCallsEnabledEventEventHandler h = OnCOMCallsEnabledEvent;
			if (h != null) h();
		}

		public void RelayCOMDisabled(ITCOMDisabledReason reason)
		{
			_IiTunesEvents_OnCOMCallsDisabledEventEventHandler h = OnCOMCallsDisabledEvent;
			if (h != null) h(reason);
		}
	}
}
