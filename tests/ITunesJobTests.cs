/*
 * Drives the running program through the player process shared by ProgramFixture. Each test sends
 * player commands or calls a menu handler on the UI thread, then waits for popup labels or for
 * lines the player prints. The fixture, the player and the NowPlaying singleton carry over between
 * tests. So each test first plays a known track through f.Play, and the constructor resets the
 * track-change-only flag that one test turns on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using GalveNex;
using iTunesLib;
using tnpApp;
using Xunit;

namespace Tests
{
	/// <summary>The jobs the tray program does with the iTunes player, through the stand-in.</summary>
	public class ITunesJobTests : IClassFixture<ProgramFixture>
	{
		private ProgramFixture f;

		/// <summary>
		/// xUnit builds a new instance for each test, so both copies of the flag are cleared before
		/// every test, whatever ran before.
		/// </summary>
		public ITunesJobTests(ProgramFixture fixture)
		{
			f = fixture;
			Settings.Instance.TrackChangeOnly = false;
			NowPlaying.Instance.TrackChangeOnly = false;
		}

		[Fact]
		public void PlayShowsTheTrackInThePopup()
		{
			Assert.StartsWith("NotifyTunes (iTunes running)", Ui.Run(() => f.Window.notifyIcon.Text));
			f.Play(1, "Morning Light");
			Assert.Equal("First Album", f.PopupText("albumLbl"));
			Assert.Equal("The Example Band", f.PopupText("artistLbl"));
			Assert.Equal("2004", f.PopupText("yearLbl"));
			Assert.Equal("Library", f.PopupText("playListLbl"));
			Assert.True(Ui.Run(() => f.Popup.DisplayArtwork));
			Assert.True(Ui.Run(() => Priv.Get<PictureBox>(f.Popup, "trackImageBox").Image.Width == 80));

			// Empty fields show their Unknown texts, and a track without artwork shows none.
			f.Play(3, "Untitled Demo");
			Assert.Equal("Unknown Album", f.PopupText("albumLbl"));
			Assert.Equal("Unknown Artist", f.PopupText("artistLbl"));
			Assert.Equal("", f.PopupText("yearLbl"));
			Assert.False(Ui.Run(() => f.Popup.DisplayArtwork));
		}

		[Fact]
		public void NextAndPreviousShowTheNewTrack()
		{
			f.Play(1, "Morning Light");
			f.Click("nextTrackMI_Click");
			Assert.True(Ui.WaitFor(() => f.PopupText("trackNameLbl") == "Evening Rain"));
			f.Click("prevTrackMI_Click");
			Assert.True(Ui.WaitFor(() => f.PopupText("trackNameLbl") == "Morning Light"));
			// Lines printed before mark are ignored, so an earlier "stopped" cannot satisfy the
			// wait; the two play/pause clicks first stop and then resume track 1.
			int mark = f.ITunes.Count;
			f.Click("playPauseMI_Click");
			Assert.True(f.ITunes.WaitForLine("stopped", mark));
			Assert.False(Ui.Run(() => NowPlaying.Instance.isITunesPlaying()));
			f.Click("playPauseMI_Click");
			Assert.True(f.ITunes.WaitForLine("playing 1. Morning Light", mark));
		}

		[Fact]
		public void TrackChangeOnlyDropsARepeatedPlayOfTheSameTrack()
		{
			f.Play(6, "Blue Horizon");
			NowPlaying.Instance.TrackChangeOnly = true;
			List<string> shown = new List<string>();
			// Records the shown track name each time the popup turns visible; VisibleChanged fires
			// on the UI thread, where the list is also read.
			EventHandler record = (s, e) => { if (f.Popup.Visible) shown.Add(Priv.Text(f.Popup, "trackNameLbl")); };
			Ui.Run(() => { f.Popup.hideForm(); f.Popup.VisibleChanged += record; });
			// Events come in order: once the next track shows, the repeated play has been handled.
			f.ITunes.Send("play 6");
			f.ITunes.Send("play 1");
			Assert.True(Ui.WaitFor(() => shown.Contains("Morning Light")));

			// A stop clears the last track, so the next play of it shows again.
			f.ITunes.Send("stop");
			f.ITunes.Send("play 1");
			// Two entries, both Morning Light, mean the repeated play 6 added nothing while the
			// play after the stop was shown.
			Assert.True(Ui.WaitFor(() => shown.Count == 2));
			Ui.Run(() => f.Popup.VisibleChanged -= record);
			Assert.Equal(new List<string> { "Morning Light", "Morning Light" }, shown);
		}

		[Fact]
		public void ClickingAStarRatesTheTrackAndClickingItAgainClearsIt()
		{
			f.Play(2, "Evening Rain");
			RatingStars stars = Priv.Get<RatingStars>(f.Popup, "ratingStars");
			// The third picture box (index 2) gives three stars, which the player lists as rating
			// 60; a second click on the same star clears the rating to 0.
			PictureBox third = Priv.Get<PictureBox[]>(stars, "stars")[2];
			int mark = f.ITunes.Count;
			Ui.Run(() => Priv.Call(stars, "pictureBox_Click", third, EventArgs.Empty));
			Assert.Contains("Evening Rain - The Example Band (First Album) rating 60", f.ITunes.Ask("list", "Playlists"));
			Ui.Run(() => Priv.Call(stars, "pictureBox_Click", third, EventArgs.Empty));
			Assert.True(f.ITunes.WaitForLine("rating of 'Evening Rain' set to 0", mark));

			// Stars show for file tracks only.
			Assert.True(Ui.Run(() => stars.Visible));
			// Track 4 is not a file track, so the stars hide.
			f.Play(4, "Side Street");
			Assert.False(Ui.Run(() => stars.Visible));
		}

		[Fact]
		public void AddToPlaylistCreatesTheProgramsPlaylistAndAddsTheTrackOnce()
		{
			f.Play(6, "Blue Horizon");
			f.Click("addToPlaylistMI_Click");
			f.Click("addToPlaylistMI_Click");
			string list = f.ITunes.Ask("list", "Playlists");
			Assert.Contains("NotifyTunes Playlist [User]:", list);
			// Two clicks must still leave exactly one playlist line naming the track, and the
			// track must not appear twice in that line.
			Assert.Single(list.Split('\n'), l => l.Contains("NotifyTunes Playlist") && l.Contains("Blue Horizon"));
			Assert.DoesNotContain("Blue Horizon, Blue Horizon", list);
		}

		[Fact]
		public void DuplicateCheckMatchesByLocationOrUrl()
		{
			Ui.Run(() => {
				IITPlaylistCollection lists = NowPlaying.Instance.ITunes.LibrarySource.Playlists;
				IITUserPlaylist favourites = (IITUserPlaylist)lists.get_ItemByName("Favourites");
				ArrayList all = new ArrayList();
				foreach (IITTrack t in ((IITUserPlaylist)lists.get_ItemByName("Library")).Tracks)
					all.Add(t);
				// Library order puts track n at index n - 1; the private isTrackInPlaylist is
				// called directly with the Favourites playlist and that track.
				Func<int, bool> inFavourites = n => (bool)Priv.Call(NowPlaying.Instance, "isTrackInPlaylist", favourites, all[n - 1]);
				Assert.False(inFavourites(2));
				Assert.False(inFavourites(4));
				Assert.True(inFavourites(5));
			});
		}

		[Fact]
		public void AStreamShowsItsTitleStationAndUrl()
		{
			f.Play(5, "Now On Air - Example Song");
			Assert.Equal("Example Radio", f.PopupText("albumLbl"));
			Assert.Equal("http://radio.example/", f.PopupText("artistLbl"));
		}

		[Fact]
		public void AboutShowsTheProgramAndPlayerVersions()
		{
			string version = null, player = null;
			// The About dialog is modal, so its labels are read from a timer tick inside its loop,
			// and closing it lets the click handler return.
			Ui.WithDialog<About>(() => f.Click("aboutMenuItem_Click"), about => {
				version = Priv.Text(about, "versionLbl");
				player = Priv.Text(about, "iTunesVersionLbl");
				about.Close();
			});
			Assert.Equal("Version " + NowPlayingMainWnd.CURRENTVER, version);
			Assert.Equal("iTunes version 7.0.0.70 (stand-in)", player);
		}

		[Fact]
		public void WhileThePlayerIsLockedTheProgramMakesNoCalls()
		{
			f.Play(1, "Morning Light");
			int mark = f.ITunes.Count;
			f.ITunes.Send("lock");
			Assert.True(f.ITunes.WaitForLine("event comdisabled", mark));
			// While the player is locked, a scan and two menu actions are tried. A zero wait
			// checks the printed lines once, and no "refused" line means none of them reached the
			// player.
			Ui.Run(() => Priv.Call(f.Window, "scanTimer_Tick", null, EventArgs.Empty));
			f.Click("nextTrackMI_Click");
			f.Click("addToPlaylistMI_Click");
			f.ITunes.Send("unlock");
			Assert.True(f.ITunes.WaitForLine("event comenabled", mark));
			Assert.False(f.ITunes.WaitForLine("refused", mark, 0));
			// After the unlock event the program must allow calls again before the next click can
			// move to track 2.
			Assert.True(Ui.WaitFor(() => Priv.Get<bool>(NowPlaying.Instance, "comCallsAllowed")));
			f.Click("nextTrackMI_Click");
			Assert.True(f.ITunes.WaitForLine("current 2. Evening Rain", mark));
		}

		[Fact]
		public void QuitReturnsToWaitingAndANewPlayerIsFoundOnTheNextScan()
		{
			f.Play(1, "Morning Light");
			f.ITunes.Send("quit");
			Assert.True(Ui.WaitFor(() => !NowPlaying.Instance.IsConnected && !f.Popup.Visible));
			Assert.True(Ui.WaitFor(() => f.Window.notifyIcon.Text.StartsWith("NotifyTunes (Waiting for iTunes)")));
			Assert.True(Ui.WaitFor(() => f.ITunes.HasExited));
			// A scan with the player gone must leave the program disconnected; only after a new
			// player process starts does the next scan connect.
			Ui.Run(() => Priv.Call(f.Window, "scanTimer_Tick", null, EventArgs.Empty));
			Assert.False(Ui.Run(() => NowPlaying.Instance.IsConnected));

			f.ITunes = StandInProcess.ITunes();
			Ui.Run(() => Priv.Call(f.Window, "scanTimer_Tick", null, EventArgs.Empty));
			Assert.True(Ui.Run(() => NowPlaying.Instance.IsConnected));
			// The new player has no current track yet, so a rating does nothing.
			Ui.Run(() => NowPlaying.Instance.changeCurrentTrackRating(3));
			// Playing afterwards proves that the new connection delivers events to the popup.
			f.Play(2, "Evening Rain");
		}
	}
}
