// Stand-in iTunes player: the library objects it hands out (tracks, playlists, artwork, the source).
// They live in the player process and reach the tray program as remoting proxies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using iTunesLib;

namespace iTunesStandIn
{
	public class StandInObject : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	public class Artwork : StandInObject, IITArtwork
	{
		private string imagePath;

		public Artwork(string path)
		{
			imagePath = path;
		}

		public void SaveArtworkToFile(string filePath)
		{
			File.Copy(imagePath, filePath, true);
		}
	}

	public class ArtworkCollection : StandInObject, IITArtworkCollection
	{
		private List<IITArtwork> items = new List<IITArtwork>();

		public ArtworkCollection(string imagePath)
		{
			if (imagePath != null)
				items.Add(new Artwork(imagePath));
		}

		public int Count { get { return items.Count; } }

		// 1-based, as in the player's own collections.
		public IITArtwork this[int index] { get { return items[index - 1]; } }
	}

	public class Track : StandInObject, IITFileOrCDTrack, IITURLTrack
	{
		public string Name { get; set; }
		public string Artist { get; set; }
		public string Album { get; set; }
		public string Genre { get; set; }
		public int Year { get; set; }
		public ITTrackKind Kind { get; set; }
		public string Location { get; set; }
		public string URL { get; set; }
		public string ArtworkPath { get; set; }
		public string StreamTitle { get; set; }
		public string StreamURL { get; set; }
		public IITPlaylist Playlist { get; set; }
		internal int rating;

		public int Rating
		{
			get { return rating; }
			set
			{
				rating = value;
				Console.WriteLine("rating of '{0}' set to {1}", Name, value);
			}
		}

		public IITArtworkCollection Artwork
		{
			get { return new ArtworkCollection(ArtworkPath); }
		}
	}

	public class TrackCollection : StandInObject, IITTrackCollection
	{
		private ArrayList items;

		public TrackCollection(IEnumerable tracks)
		{
			items = new ArrayList();
			foreach (object t in tracks)
				items.Add(t);
		}

		// An ArrayList enumerator travels to the caller by value; the tracks in it stay proxies.
		public IEnumerator GetEnumerator()
		{
			return new ArrayList(items).GetEnumerator();
		}
	}

	public class Playlist : StandInObject, IITUserPlaylist
	{
		public string Name { get; set; }
		public ITPlaylistKind Kind { get; set; }
		public bool Smart { get; set; }
		public ITUserPlaylistSpecialKind SpecialKind { get; set; }
		public List<Track> Items = new List<Track>();

		public IITTrackCollection Tracks
		{
			get { lock (Items) return new TrackCollection(Items); }
		}

		/// <summary>
		/// iTunes' AddTrack returns the track as added to the playlist. This one returns nothing
		/// and adds the same Track, whose Playlist stays the library.
		/// </summary>
		public void AddTrack(ref object iTrackToAdd)
		{
			Track track = (Track)iTrackToAdd;
			lock (Items)
				Items.Add(track);
			Console.WriteLine("added '{0}' to playlist '{1}'", track.Name, Name);
		}
	}

	public class PlaylistCollection : StandInObject, IITPlaylistCollection
	{
		private List<Playlist> playlists;

		public PlaylistCollection(List<Playlist> source)
		{
			playlists = source;
		}

		public IITPlaylist get_ItemByName(string name)
		{
			lock (playlists)
				return playlists.Find(p => p.Name == name);
		}

		public IEnumerator GetEnumerator()
		{
			lock (playlists)
				return new ArrayList(playlists).GetEnumerator();
		}
	}

	public class Source : StandInObject, IITSource
	{
		public List<Playlist> Lists = new List<Playlist>();

		public IITPlaylistCollection Playlists
		{
			get { return new PlaylistCollection(Lists); }
		}
	}
}
