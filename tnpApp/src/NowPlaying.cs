/*
 * Wraps one COM connection to iTunes, which connectITunes opens and disconnectITunes closes, and
 * exposes playback control, track details, rating and playlist helpers over it. Play, stop, quit
 * and COM enable/disable events from iTunes are handled here. Play events become TrackInfo
 * objects, with artwork saved to a temporary file, and are passed to caller-supplied delegates on
 * the thread of the InvokeContext control. The comCallsAllowed flag, set by the COM enable/disable
 * events, is checked before most COM calls, so requests return false, null or an empty list while
 * iTunes refuses calls. COM objects are released with releaseCOMObjects once they have been read.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;

namespace tnpApp
{
	// Centralized class for handling events from iTunes and converting them
	// into a tnpApp specific class.
	public class NowPlaying
	{
		/// <summary>
		/// Starts true, goes false on the COM-disabled event and back to true on the COM-enabled
		/// event; several methods recheck it between COM calls, so a disable arriving part way
		/// through stops the later calls.
		/// </summary>
		private bool comCallsAllowed;
		/// <summary>
		/// Created on the first read of Instance and shared after that.
		/// </summary>
		private static NowPlaying instance = null;
		private AboutToQuitEventDelegate aboutToQuitEventHandler = null;
		
		/// <summary>
		/// The handler instances are kept in fields so that disconnectITunes can remove these same
		/// delegates with -=.
		/// </summary>
		private iTunesLib._IiTunesEvents_OnPlayerPlayEventEventHandler onPlay;
		private iTunesLib._IiTunesEvents_OnPlayerStopEventEventHandler onStop;
		private iTunesLib._IiTunesEvents_OnQuittingEventEventHandler onQuit;
		private iTunesLib._IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler onAboutToQuit;
		private iTunesLib._IiTunesEvents_OnCOMCallsEnabledEventEventHandler onCOMEnabled;
		private iTunesLib._IiTunesEvents_OnCOMCallsDisabledEventEventHandler onCOMDisabled;
		
		public delegate void PlayEventDelegate(Object track);
		public delegate void QuitEventDelegate();
		public delegate void AboutToQuitEventDelegate();
		
		private PlayEventDelegate playEventHandler = null;
		private QuitEventDelegate quitEventHandler = null;
		
		protected iTunesLib.iTunesApp iTunes;
		protected TrackInfo lastPlayedTrack;
		/// <summary>
		/// When true, a play event for the same track as lastPlayedTrack, judged by
		/// TrackInfo.sameTrack, is dropped without calling the play delegate.
		/// </summary>
		protected bool trackChangeOnly = false;
		/// <summary>
		/// Control whose thread runs the delegates; while it is null, no play, quit or
		/// about-to-quit delegate is called.
		/// </summary>
		protected System.Windows.Forms.Control invokeContextControl = null;
		protected string tempImagePath;
		
		private NowPlaying()
		{
			// Every track's artwork is written to this one path, so each save overwrites the
			// previous one.
			tempImagePath = System.Windows.Forms.Application.StartupPath + @"\tmp.img";
			comCallsAllowed = true;
		}
		
		public static NowPlaying Instance
		{
			get
			{
				 if( instance == null ){
			    instance = new NowPlaying();
			  }
			  return instance;
			}
		}
		
		public bool TrackChangeOnly
		{
			get{return trackChangeOnly;}
			set{trackChangeOnly = value;}
		}
		
		public System.Windows.Forms.Control InvokeContext
		{
			set{invokeContextControl = value;}
		}
		
		public PlayEventDelegate PlayDelegate
		{
			set{playEventHandler = value;}
		}
		
		public QuitEventDelegate QuitDelegate
		{
			set{quitEventHandler = value;}
		}
		
		public AboutToQuitEventDelegate AboutToQuitDelegate
		{
			set{aboutToQuitEventHandler = value;}
		}
		
		public iTunesLib.iTunesApp ITunes
		{
			get{return iTunes;}
		}
		
		public bool IsConnected
		{
			get{
				// Only shows whether a COM object is held, not whether iTunes still answers calls.
				if( iTunes == null )
					return false;
				
				return true;
			}
		}
		
		public TrackInfo CurrentTrack
		{
			get{return lastPlayedTrack;}
		}
		
		public string ArtworkPath
		{
			get{return tempImagePath;}
		}
		
		public bool isITunesRunning()
		{
			// When connected, no process scan is done; otherwise each process name is lowercased,
			// trimmed and compared with "itunes".
			if( iTunes != null )
				return true;
			
			bool processExists = false;
			try{
				System.Diagnostics.Process[] procList = System.Diagnostics.Process.GetProcesses();
				foreach( System.Diagnostics.Process p in procList ){
					if( p.ProcessName.ToLower().Trim().Equals("itunes") ){
						processExists = true;
						break;
					}
				}
			}catch( Exception e ){
			  // A failure while listing processes is logged and yields false.
			  Trace.WriteLine("IsRunning Exception: " + e);
			}
			
			return processExists;
		}
		
		public bool isITunesPlaying()
		{
			if( !IsConnected )
				return false;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return false;
			}
			
			iTunesLib.ITPlayerState state = iTunes.PlayerState;
			
			// Any player state other than stopped counts as playing.
			if( state == iTunesLib.ITPlayerState.ITPlayerStateStopped )
				return false;
			
			return true;
		}
		
		public bool playNextTrack()
		{
			// Skipping is refused with false while disconnected or stopped, and no COM call is
			// made.
			if( !isITunesPlaying() )
				return false;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return false;
			}
				
			iTunes.NextTrack();
			
			return true;
		}
		
		public bool playPreviousTrack()
		{
			if( !isITunesPlaying() )
				return false;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return false;
			}
				
			iTunes.PreviousTrack();
			return true;
		}
		
		public bool togglePlayPause()
		{
			if( !IsConnected )
				return false;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return false;
			}
			
			iTunesLib.ITPlayerState state = iTunes.PlayerState;
			// Playing pauses; any other state, including stopped, starts playback.
			if( state == iTunesLib.ITPlayerState.ITPlayerStatePlaying )
				iTunes.Pause();
			else
				iTunes.Play();
			return true;
		}
		
		public void connectITunes()
		{
			// Each call creates a new COM object and new handler instances, replacing the ones
			// held in the fields.
			iTunes = new iTunesLib.iTunesAppClass();
			
			onPlay = new iTunesLib._IiTunesEvents_OnPlayerPlayEventEventHandler(iTunes_OnPlayerPlayEvent);
			onStop = new iTunesLib._IiTunesEvents_OnPlayerStopEventEventHandler(iTunes_OnPlayerStopEvent);
			onQuit = new iTunesLib._IiTunesEvents_OnQuittingEventEventHandler(iTunes_OnQuittingEvent);
			onAboutToQuit = new iTunesLib._IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler(iTunes_OnAboutToQuitEvent);
			onCOMEnabled = new iTunesLib._IiTunesEvents_OnCOMCallsEnabledEventEventHandler(iTunes_COMEnabledEvent);
			onCOMDisabled = new iTunesLib._IiTunesEvents_OnCOMCallsDisabledEventEventHandler(iTunes_COMDisabledEvent);
			
			iTunes.OnPlayerPlayEvent+=onPlay;
			iTunes.OnPlayerStopEvent+=onStop;
			iTunes.OnQuittingEvent+=onQuit;
			iTunes.OnAboutToPromptUserToQuitEvent+=onAboutToQuit;
			iTunes.OnCOMCallsEnabledEvent+=onCOMEnabled;
			iTunes.OnCOMCallsDisabledEvent+=onCOMDisabled;
		}
		
		public void disconnectITunes()
		{
			if( iTunes != null )
			{
				// While COM calls are disabled it returns at once, leaving iTunes set, so
				// IsConnected stays true.
				if( !comCallsAllowed ){
					Trace.WriteLine("COM Locked");
					return;
				}
				iTunes.OnPlayerPlayEvent-=onPlay;
				ITunes.OnPlayerStopEvent-=onStop;
				iTunes.OnQuittingEvent-=onQuit;
				iTunes.OnAboutToPromptUserToQuitEvent-=onAboutToQuit;
				iTunes.OnCOMCallsEnabledEvent-=onCOMEnabled;
				iTunes.OnCOMCallsDisabledEvent-=onCOMDisabled;
				
				releaseCOMObjects(iTunes);
				
				iTunes = null;
				System.GC.Collect();
			}
		}
		
		// Returns any track artwork as an image
		private System.Drawing.Image storeTrackArt( iTunesLib.IITTrack track )
		{
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return null;
			}
			
			// Only the first artwork is used, taken at index 1; it is saved to tempImagePath and
			// read back into an Image.
			iTunesLib.IITArtworkCollection theArtwork = track.Artwork;
			iTunesLib.IITArtwork art = null;
			System.Drawing.Image img = null;
			
			if( theArtwork.Count > 0 )
			{
				art = theArtwork[1];
				
				if( !comCallsAllowed ){
					Trace.WriteLine("COM Locked");
					return null;
				}
				
				art.SaveArtworkToFile(tempImagePath);
				try{
				  // The image needs its stream for as long as it lives, so the file is read into a
				  // memory stream that stays open; the file itself is closed at once, even when the
				  // data does not decode.
				  System.IO.Stream st = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tempImagePath));
				  img=System.Drawing.Image.FromStream(st);
				}catch( Exception e ){
					Trace.WriteLine(e.Message);
					// A file that cannot be decoded gives a null image, so the track is built
					// without artwork.
					img=null;
				}
			}
			
			// releaseCOMObjects ignores null, so this is fine when there was no artwork and art
			// was never assigned.
			releaseCOMObjects(art);
			releaseCOMObjects(theArtwork);
			
			art = null;
			theArtwork=null;
			track = null;
			
			return img;
		}
		
		// Returns the currently playing track
		public TrackInfo getTrackInfo()
		{
			if( !IsConnected )
				return null;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return null;
			}
			iTunesLib.IITTrack theTrack=iTunes.CurrentTrack;
			// With no current track, an empty TrackInfo of kind Unknown is returned; null comes
			// only from being disconnected or from COM calls being disabled.
			TrackInfo ti = new TrackInfo("","","","","",0,0,iTunesLib.ITTrackKind.ITTrackKindUnknown);
			
			if( theTrack != null ) {
				ti = getTrackInfo(theTrack);
			}
			releaseCOMObjects(theTrack);
			theTrack = null;
			return ti;
		}
		
		// Returns the specified track
		public TrackInfo getTrackInfo(iTunesLib.IITTrack track)
		{
			if( !IsConnected )
				return null;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return null;
			}
			
			iTunesLib.IITPlaylist parentPlaylist = null;
			TrackInfo ti;
			
			// Artwork is fetched before the text fields; if it returns null the TrackInfo is built
			// without an image.
			System.Drawing.Image img = storeTrackArt(track);
			parentPlaylist = track.Playlist;
			
			string playlistName="";
			if( parentPlaylist != null )
				playlistName=parentPlaylist.Name;
						
			string song = track.Name;
			string album = track.Album;
			string artist = track.Artist;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return null;
			}
			// The stream title is read from iTunes's current stream, not from the track passed in.
			string streamTitle = iTunes.CurrentStreamTitle;
			
			// For streams the fields shift: with track name "S" and stream title "T", song becomes
			// "T", album becomes "S" and artist holds the stream URL.
			if( streamTitle != null && streamTitle.Length > 0 )
			{
				album = song;
				song = streamTitle;
				if( !comCallsAllowed ){
					Trace.WriteLine("COM Locked");
					return null;
				}
				artist = iTunes.CurrentStreamURL;
			}
			
			if( img == null )
				ti = new TrackInfo(song,album,artist,track.Genre,playlistName,track.Year,track.Rating,track.Kind);
			else
				ti = new TrackInfo(song,album,artist,track.Genre,playlistName,track.Year,track.Rating,track.Kind,img);
			
			releaseCOMObjects(parentPlaylist);
			
			parentPlaylist = null;
			track = null;
			
			return ti;
		}
		
		
		private void iTunes_COMEnabledEvent()
		{
			Trace.WriteLine("COM Enabled");
			comCallsAllowed = true;
		}
		
		private void iTunes_COMDisabledEvent(iTunesLib.ITCOMDisabledReason reason)
		{
			Trace.WriteLine("COM Disabled");
			// The reason passed by iTunes is not used; every disable closes the flag in the same
			// way.
			comCallsAllowed = false;
		}
		
		private void iTunes_OnPlayerPlayEvent(object iTrack)
		{
			// The event supplies the track as a plain object, so it is cast here and released in
			// the finally block.
			iTunesLib.IITTrack track = (iTunesLib.IITTrack)iTrack;
			
			object[] o = new object[1];
			
			TrackInfo currentTrack=getTrackInfo(track);
			
			// With trackChangeOnly set, a replay of the same track after a stop still gets
			// through, because the stop handler clears lastPlayedTrack.
			if( trackChangeOnly && lastPlayedTrack != null ){
				if( lastPlayedTrack.sameTrack(currentTrack))
					return;
			}
			
			// Recorded before the delegate runs, so CurrentTrack is already updated when the
			// handler reads it.
			lastPlayedTrack=currentTrack;
			
			try{
				o[0] = currentTrack;
				if( invokeContextControl != null && playEventHandler != null ) {
					// Control.Invoke runs the delegate on the control's thread and blocks until it
					// returns; o is its argument array.
					invokeContextControl.Invoke(playEventHandler,o);
				}
			}catch( Exception e ){
				Trace.WriteLine("Exception-PlayEvent:" + e );
			}finally{
				releaseCOMObjects(track);
				track = null;
			}
			
		}
		
		private void iTunes_OnPlayerStopEvent(Object iTrack)
		{
			// Clears CurrentTrack, so it returns null until the next play event.
			lastPlayedTrack = null;
		}
		
		private void iTunes_OnQuittingEvent()
		{
			try{
				if( invokeContextControl != null && quitEventHandler != null ) {
					// The quit delegate runs synchronously, and the connection is closed in
					// finally even if that call throws.
					invokeContextControl.Invoke(quitEventHandler);
				}
			}catch( Exception e ){
				Trace.WriteLine("Exception-QuitEvent:" + e );
			}finally{
				disconnectITunes();
			}
		}
		
		private void iTunes_OnAboutToQuitEvent()
		{
			IAsyncResult result = null;
			
			try{
				if( invokeContextControl != null && aboutToQuitEventHandler != null ) {
					// BeginInvoke queues the delegate without waiting, so disconnectITunes runs
					// right away, and EndInvoke in finally then waits for the delegate to finish.
					result = invokeContextControl.BeginInvoke(aboutToQuitEventHandler);
				}
				disconnectITunes();
			}catch( Exception e ){
				Trace.WriteLine("Exception-AboutToQuitEvent:" + e );
			}finally{
				if( result != null )
					invokeContextControl.EndInvoke(result);				
			}
			
		}
		
		protected void releaseCOMObjects( Object[] obj )
		{
			if( obj == null )
				return;
			
			foreach( Object o in obj ){
				// Each element goes through the single-object overload, so null elements are
				// skipped.
				releaseCOMObjects(o);
			}
			
		}
		
		protected void releaseCOMObjects( Object o )
		{
			if( o == null )
				return;
			
			try{
				// ReleaseComObject returns the remaining count, and the loop repeats until that
				// count is 0; any exception, for example from an object that is not a COM object,
				// is ignored.
				do{}while( Marshal.ReleaseComObject(o) > 0 );
			}catch( Exception ){
				
			}finally{
				o = null;
			}
		}
		
		public void changeCurrentTrackRating(int newTrackRating)
		{
			if( !IsConnected )
				return;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return;
			}
			
			iTunesLib.IITTrack track = iTunes.CurrentTrack;
			
			if( track == null )
				return;
			
			// Only file tracks are rated; the input is scaled by 20, so 3 becomes 60.
			if( track.Kind == iTunesLib.ITTrackKind.ITTrackKindFile )
				track.Rating = newTrackRating * 20;
			
			releaseCOMObjects(track);
			track = null;
			
		}
		
		/// <summary>
		/// Needs a connection, a non-stopped player and a non-empty name; it returns true once a
		/// current track exists, even when the track is not a file or the named playlist is not a
		/// user playlist.
		/// </summary>
		public bool addCurrentTrackToPlaylist(string playlistName)
		{
			if( !IsConnected || !isITunesPlaying() )
				return false;
			
			if( playlistName == null || playlistName.Length == 0 )
				return false;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return false;
			}
			
			iTunesLib.IITTrack track = iTunes.CurrentTrack;
			iTunesLib.IITSource sharedSource =null;
			iTunesLib.IITPlaylistCollection sourcePlaylists=null;
			iTunesLib.IITPlaylist thePlaylist=null;
			
			if( track == null )
				return false;
			
			if( track.Kind == iTunesLib.ITTrackKind.ITTrackKindFile )
			{
				sharedSource= iTunes.LibrarySource;
				sourcePlaylists=sharedSource.Playlists;
				
				// When no playlist has this name, one is created in the library source.
				thePlaylist = sourcePlaylists.get_ItemByName(playlistName);
				
				// Create New
				if( thePlaylist == null ){
					// CreatePlaylistInSource takes the source as a ref object, so it is passed
					// through a local object variable.
					object tmpSource = sharedSource;
					thePlaylist = iTunes.CreatePlaylistInSource(playlistName,ref tmpSource);
					tmpSource=null;
				}
					
				if( thePlaylist != null && thePlaylist.Kind == iTunesLib.ITPlaylistKind.ITPlaylistKindUser ){
					iTunesLib.IITUserPlaylist theList = (iTunesLib.IITUserPlaylist)thePlaylist;
					
					// The track is added only when no track in the list already has the same
					// location.
					if( !isTrackInPlaylist(ref theList,ref track)){
						object tmpTrack=track;
						theList.AddTrack( ref tmpTrack );
						releaseCOMObjects(tmpTrack);
					}
					
					releaseCOMObjects(theList);					
				}
			}
			
			releaseCOMObjects(thePlaylist);
			releaseCOMObjects(track);
			releaseCOMObjects(sourcePlaylists);
			releaseCOMObjects(sharedSource);
			
			
			thePlaylist = null;
			track = null;
			sourcePlaylists = null;
			sharedSource = null;
			
			return true;
		}
		
		/// <summary>
		/// URL tracks are matched by URL, and file or CD tracks by Location; tracks of any other
		/// kind never match, and a track whose kind differs from the given one is skipped.
		/// </summary>
		protected bool isTrackInPlaylist( ref iTunesLib.IITUserPlaylist list, ref iTunesLib.IITTrack track )
		{
			bool retVal=false;
			string loc;
			string cLoc;
			iTunesLib.ITTrackKind enumType = track.Kind;
			
			iTunesLib.IITTrackCollection theTrackCollection = list.Tracks;
			// Each enumerated track is released on every path: on a kind mismatch, on a match
			// before the break, and at the end of the loop body.
			foreach( iTunesLib.IITTrack t in theTrackCollection){
				if( t.Kind != enumType ){
					releaseCOMObjects(t);
					continue;
				}
				
				if( t.Kind == iTunesLib.ITTrackKind.ITTrackKindURL ){
					iTunesLib.IITURLTrack uTrack = (iTunesLib.IITURLTrack)t;
					iTunesLib.IITURLTrack cuTrack = (iTunesLib.IITURLTrack)track;
					cLoc = cuTrack.URL;
					loc= uTrack.URL;
					
					releaseCOMObjects(uTrack);
					
					if( cLoc == loc ){
						retVal = true;
						releaseCOMObjects(t);
						break;
					}
				}else if( t.Kind == iTunesLib.ITTrackKind.ITTrackKindCD  ||
				          t.Kind == iTunesLib.ITTrackKind.ITTrackKindFile){
					iTunesLib.IITFileOrCDTrack fTrack = (iTunesLib.IITFileOrCDTrack)t;
					iTunesLib.IITFileOrCDTrack cfTrack = (iTunesLib.IITFileOrCDTrack)track;
					cLoc = cfTrack.Location;
					loc = fTrack.Location;
					releaseCOMObjects(fTrack);
					
					if( cLoc == loc ){
						retVal = true;
						releaseCOMObjects(t);
						break;
					}
				}
				releaseCOMObjects(t);
			}
			
			releaseCOMObjects(theTrackCollection);
			
			return retVal;
		}
		
		/// <summary>
		/// Lists the names of the library's user playlists, leaving out smart and special ones; the
		/// list is empty when disconnected, when COM calls are disabled or when there is no library
		/// source.
		/// </summary>
		public ArrayList getUserPlaylistNames()
		{
			ArrayList playlistNames = new ArrayList();
			
			if( !IsConnected )
				return playlistNames;
			
			if( !comCallsAllowed ){
				Trace.WriteLine("COM Locked");
				return playlistNames;
			}
			
			iTunesLib.IITSource sharedSource =null;
			iTunesLib.IITPlaylistCollection sourcePlaylists=null;
			
			sharedSource= iTunes.LibrarySource;
			
			if( sharedSource != null ) {
				
				if( !comCallsAllowed ){
					Trace.WriteLine("COM Locked");
					return playlistNames;
				}
				
				sourcePlaylists=sharedSource.Playlists;
	
				foreach( iTunesLib.IITPlaylist thePlaylist in sourcePlaylists ){
					
					if( thePlaylist.Kind != iTunesLib.ITPlaylistKind.ITPlaylistKindUser ){
						releaseCOMObjects(thePlaylist);
						continue;
					}
					
					iTunesLib.IITUserPlaylist theList = (iTunesLib.IITUserPlaylist)thePlaylist;
					
					if( theList.Smart || theList.SpecialKind != iTunesLib.ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone ){
						releaseCOMObjects(theList);
						continue;
					}
					
					playlistNames.Add(theList.Name);
					
					releaseCOMObjects(thePlaylist);
				}
			}else{
				Trace.WriteLine("Unable to obtain LibrarySource");
			}
			
			releaseCOMObjects(sharedSource);
			releaseCOMObjects(sourcePlaylists);
			
			sharedSource = null;
			sourcePlaylists = null;
			
			return playlistNames;
		}
		
	}
}
