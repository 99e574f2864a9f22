using System;
using System.IO;
using System.Net;
using tnpApp;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The tray program as Main starts it (the main window and its Load), connected to a running
	/// iTunes stand-in, with its update check pointed at an update server stand-in with no file.
	/// Every play shows its popup, whatever ran before, and the artwork file goes to the run's folder.
	/// </summary>
	public class ProgramFixture : IDisposable
	{
		public StandInProcess ITunes;
		public StandInProcess Updates;
		public NowPlayingMainWnd Window;

		public ProgramFixture()
		{
			try {
				int port = Repo.FreePort();
				Updates = StandInProcess.UpdateServer(Repo.NewFolder("no-versions"), port);
				WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
				ITunes = StandInProcess.ITunes();
				Priv.Set(NowPlaying.Instance, "tempImagePath", Path.Combine(Repo.NewFolder("artwork"), "tmp.img"));
				Priv.Set(NowPlaying.Instance, "lastPlayedTrack", null);
				Window = Ui.Run(() => new NowPlayingMainWnd());
				Ui.Run(() => Priv.Call(Window, "NowPlayingMainWnd_Load", null, null));
				Settings.Instance.TrackChangeOnly = false;
				NowPlaying.Instance.TrackChangeOnly = false;
				Assert.True(Ui.WaitFor(() => NowPlaying.Instance.IsConnected));
			} catch {
				Dispose();
				throw;
			}
		}

		public NotificationPopupWnd Popup
		{
			get { return Priv.Get<NotificationPopupWnd>(Window, "popupWnd"); }
		}

		public string PopupText(string label)
		{
			return Ui.Run(() => Priv.Text(Popup, label));
		}

		/// <summary>Plays track N on the stand-in and waits until the popup shows its name.</summary>
		public void Play(int track, string shownName)
		{
			Ui.Run(() => Popup.hideForm());
			ITunes.Send("play " + track);
			Assert.True(Ui.WaitFor(() => Popup.Visible && Priv.Text(Popup, "trackNameLbl") == shownName), "popup for " + shownName);
		}

		public void Click(string handler)
		{
			Ui.Run(() => Priv.Call(Window, handler, null, EventArgs.Empty));
		}

		public void Dispose()
		{
			Ui.Run(() => {
				NowPlaying.Instance.disconnectITunes();
				if (Window != null && !Window.IsDisposed) {
					Popup.hideForm();
					Window.notifyIcon.Visible = false;
					Window.Dispose();
				}
			});
			if (ITunes != null)
				ITunes.Dispose();
			if (Updates != null)
				Updates.Dispose();
		}
	}
}
