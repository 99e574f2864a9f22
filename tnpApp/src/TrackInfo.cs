/*
 * Holds a read-only snapshot of one track's metadata, including its iTunes track kind and an
 * optional artwork image. Either constructor sets the fields once, and only getters expose them.
 * sameTrack compares two snapshots field by field, so callers can tell whether the current track
 * has changed.
 */
using System;
using System.Drawing;

using iTunesLib;

namespace tnpApp
{
    public class TrackInfo
    {
        protected string name;
        protected string album;
        protected string artist;
        protected string genre;
        protected int year;
        protected string playlist;
        protected int rating;
        protected System.Drawing.Image artwork;
        protected iTunesLib.ITTrackKind kind;

        public TrackInfo(string name, string album, string artist, 
                            string genre, string playlist, int year, 
                            int rating, iTunesLib.ITTrackKind kind)
        {
            this.name = name;
			this.album = album;
			this.artist = artist;
			this.genre = genre;
			this.year = year;
			this.playlist = playlist;
            this.rating = rating;
            this.kind = kind;
            // Artwork stays null when this constructor is used on its own, so readers of Artwork
            // must handle a missing image.
            artwork = null;
        }

        /// <summary>
        /// Sets every other field through the first constructor, then replaces its null artwork
        /// with art.
        /// </summary>
        public TrackInfo(string name, string album, string artist, 
                            string genre, string playlist, int year,
                            int rating, iTunesLib.ITTrackKind kind, System.Drawing.Image art)
            : this(name, album, artist, genre, playlist, year, rating, kind)
        {
            artwork = art;
        }

        /// <summary>
        /// returns whether the two track info objects refer to the same track
        /// </summary>
        public bool sameTrack(TrackInfo track)
        {
            // Artwork is not compared, so snapshots that differ only in image count as the same
            // track, while a changed rating or playlist counts as a different one. This instance's
            // string fields are dereferenced, so a null name, album, artist, genre or playlist
            // here, or a null track, throws NullReferenceException.
            if ( name.Equals(track.Name) &&
                album.Equals(track.Album) &&
				artist.Equals(track.Artist) &&
				genre.Equals(track.Genre) &&
				playlist.Equals(track.Playlist) &&
				year == track.Year &&
				rating == track.Rating &&
                kind == track.kind )
				return true;

			return false;
        }

        public System.Drawing.Image Artwork
        {
            get { return artwork; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Album
        {
            get { return album; }
        }

        public string Artist
        {
            get { return artist; }
        }

        public string Genre
        {
            get { return genre; }
        }

        public int Year
        {
            get { return year; }
        }

        public string Playlist
        {
            get { return playlist; }
        }

        public int Rating
        {
            get { return rating; }
        }

		public iTunesLib.ITTrackKind Kind
		{
			get { return kind; }
		}
	}
}
