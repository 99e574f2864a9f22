// Stand-in for the iTunes COM type library (iTunesLib): the types, members and enum values that
// the tray program names, with no COM behind them. The player itself is the stand-in program in
// stubs/iTunes/Player; iTunesAppClass reaches it through .NET Remoting on this machine.
using System.Collections;

namespace iTunesLib
{
	/// <summary>
	/// Only two states here; the iTunes type library also has fast-forward and rewind.
	/// </summary>
	public enum ITPlayerState { ITPlayerStateStopped = 0, ITPlayerStatePlaying = 1 }

	public enum ITTrackKind { ITTrackKindUnknown = 0, ITTrackKindFile = 1, ITTrackKindCD = 2, ITTrackKindURL = 3 }

	public enum ITPlaylistKind { ITPlaylistKindLibrary = 1, ITPlaylistKindUser = 2 }

	public enum ITUserPlaylistSpecialKind { ITUserPlaylistSpecialKindNone = 0, ITUserPlaylistSpecialKindPodcasts = 2 }

	/// <summary>
	/// Only the dialog reason here; iTunes also has other and quitting.
	/// </summary>
	public enum ITCOMDisabledReason { ITCOMDisabledReasonDialog = 1 }

	public delegate void _IiTunesEvents_OnPlayerPlayEventEventHandler(object iTrack);
	public delegate void _IiTunesEvents_OnPlayerStopEventEventHandler(object iTrack);
	public delegate void _IiTunesEvents_OnQuittingEventEventHandler();
	public delegate void _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler();
	public delegate void _IiTunesEvents_OnCOMCallsEnabledEventEventHandler();
	public delegate void _IiTunesEvents_OnCOMCallsDisabledEventEventHandler(ITCOMDisabledReason reason);

	public interface IITArtwork
	{
		void SaveArtworkToFile(string filePath);
	}

	public interface IITArtworkCollection
	{
		int Count { get; }
		IITArtwork this[int index] { get; }
	}

	public interface IITPlaylist
	{
		string Name { get; }
		ITPlaylistKind Kind { get; }
	}

	public interface IITTrack
	{
		string Name { get; }
		string Artist { get; }
		string Album { get; }
		string Genre { get; }
		int Year { get; }
		int Rating { get; set; }
		ITTrackKind Kind { get; }
		IITPlaylist Playlist { get; }
		IITArtworkCollection Artwork { get; }
	}

	public interface IITFileOrCDTrack : IITTrack
	{
		string Location { get; }
	}

	public interface IITURLTrack : IITTrack
	{
		string URL { get; }
	}

	public interface IITTrackCollection : IEnumerable
	{
	}

	public interface IITUserPlaylist : IITPlaylist
	{
		void AddTrack(ref object iTrackToAdd);
		IITTrackCollection Tracks { get; }
		bool Smart { get; }
		ITUserPlaylistSpecialKind SpecialKind { get; }
	}

	public interface IITPlaylistCollection : IEnumerable
	{
		IITPlaylist get_ItemByName(string name);
	}

	public interface IITSource
	{
		IITPlaylistCollection Playlists { get; }
	}

	public interface iTunesApp
	{
		ITPlayerState PlayerState { get; }
		void Play();
		void Pause();
		void NextTrack();
		void PreviousTrack();
		IITTrack CurrentTrack { get; }
		string CurrentStreamTitle { get; }
		string CurrentStreamURL { get; }
		IITSource LibrarySource { get; }
		IITPlaylist CreatePlaylistInSource(string playlistName, ref object iSource);
		string Version { get; }

		event _IiTunesEvents_OnPlayerPlayEventEventHandler OnPlayerPlayEvent;
		event _IiTunesEvents_OnPlayerStopEventEventHandler OnPlayerStopEvent;
		event _IiTunesEvents_OnQuittingEventEventHandler OnQuittingEvent;
		event _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler OnAboutToPromptUserToQuitEvent;
		event _IiTunesEvents_OnCOMCallsEnabledEventEventHandler OnCOMCallsEnabledEvent;
		event _IiTunesEvents_OnCOMCallsDisabledEventEventHandler OnCOMCallsDisabledEvent;
	}
}
