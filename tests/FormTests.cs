/*
 * Runs the program's popup machinery and settings on the UI thread through Ui. It covers the slide
 * path for each screen location, how long an AniTransForm holds and when it leaves, the region cut
 * from a bitmap, and the Settings defaults, limits and registry round trip. Protected members are
 * reached through the nested Popup class and private ones through Priv.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using tnpApp;
using Xunit;

namespace Tests
{
	/// <summary>The program's windows and the rules of its popup machinery and settings.</summary>
	public class FormTests
	{
		/// <summary>
		/// Exposes protected AniTransForm members as public ones, so the tests can read the display
		/// state and tick counts, force the mouse-over flag and call calcRegion.
		/// </summary>
		private class Popup : AniTransForm
		{
			public new bool Shown { get { return CurrentDisplayState == DisplayState.Shown; } }
			public bool Hidden { get { return CurrentDisplayState == DisplayState.Hidden; } }
			public new bool MouseInWindow { set { base.MouseInWindow = value; } }
			public int Ticks { get { return StaticTicks; } }
			public int HeldTicks { get { return DisplayTicks; } set { DisplayTicks = value; } }
			public Region Cut(Bitmap img, Color transparency) { return calcRegion(img, transparency); }
		}

		[Fact]
		public void TheSlideMovesInFromTheNearerEdgeAndBackForEachLocation()
		{
			Rectangle area = Screen.GetWorkingArea(new Point(0, 0));
			Ui.Run(() => {
				NotificationPopupWnd popup = new NotificationPopupWnd(null);
				foreach (NotificationPopupWnd.NotifyLocation location in Enum.GetValues(typeof(NotificationPopupWnd.NotifyLocation))) {
					SlideEffect slide = new SlideEffect(location);
					popup.DisplayLocation = location;
					Priv.Call(popup, "setLocation");
					Point target = popup.DesktopLocation;
					slide.initEffect(popup);
					Point start = popup.DesktopLocation;
					// steps is not reset between the in and out loops, so the bound of 200 covers
					// both of them.
					int steps = 0;
					while (!slide.performInFxStep(popup))
						Assert.True(++steps < 100);
					Assert.Equal(target, popup.DesktopLocation);
					// Centre does not slide and starts at the target. Top locations start one
					// popup height above the working area, and the others start at its bottom
					// edge.
					if (location == NotificationPopupWnd.NotifyLocation.Centre)
						Assert.Equal(target, start);
					else if (location == NotificationPopupWnd.NotifyLocation.TopLeft || location == NotificationPopupWnd.NotifyLocation.TopRight)
						Assert.Equal(new Point(target.X, area.Top - popup.Height), start);
					else
						Assert.Equal(new Point(target.X, area.Bottom), start);
					while (!slide.performOutFxStep(popup))
						Assert.True(++steps < 200);
					Assert.Equal(location == NotificationPopupWnd.NotifyLocation.Centre ? target : start, popup.DesktopLocation);
				}
				popup.Dispose();
			});
		}

		[Fact]
		public void ThePopupHoldsWhileTheMouseIsOverItAndLeavesAfterItsTime()
		{
			Popup popup = Ui.Run(() => new Popup());
			Ui.Run(() => {
				// Because 1 is set first, the check holds whether 0 is raised or ignored: the
				// count must stay at 20, never 0.
				popup.DisplayTimeSeconds = 1;
				popup.DisplayTimeSeconds = 0;
				Assert.Equal(20, popup.Ticks);
				popup.Effect = new FadeEffect();
				popup.displayForm();
			});
			Assert.True(Ui.WaitFor(() => popup.Shown));
			// With the mouse over it, a tick at the end of its time starts the count again.
			Ui.Run(() => { popup.MouseInWindow = true; popup.HeldTicks = popup.Ticks; });
			// A held count at its end means the time is up. Waiting for 0 catches the restart, and
			// the next check rules out that the popup left instead.
			Assert.True(Ui.WaitFor(() => popup.HeldTicks == 0 || !popup.Shown));
			Assert.True(Ui.Run(() => popup.Shown && popup.Visible));
			Ui.Run(() => popup.MouseInWindow = false);
			Assert.True(Ui.WaitFor(() => popup.Hidden && !popup.Visible, 5000));
		}

		[Fact]
		public void TheRegionCutsAwayTheTransparencyColourByValueWhateverItsName()
		{
			Ui.Run(() => {
				Popup popup = new Popup();
				Bitmap img = new Bitmap(250, 110);
				using (Graphics g = Graphics.FromImage(img))
					g.Clear(Color.Fuchsia);
				// GetPixel gives unnamed colours, and == on Color also compares the name. Only a
				// comparison by ARGB value cuts (2,50) away while the white pixel at (245,50)
				// stays.
				img.SetPixel(245, 50, Color.White);
				Region region = popup.Cut(img, Color.Fuchsia);
				Assert.False(region.IsVisible(2, 50));
				Assert.True(region.IsVisible(245, 50));
				Assert.True(region.IsVisible(100, 50));
				popup.Dispose();
			});
		}

		[Fact]
		public void SettingsLoadDefaultsClampAndRoundTrip()
		{
			Registry.CurrentUser.DeleteSubKeyTree(Settings.regKey, false);
			Settings s = Settings.Instance;
			s.loadSettings();
			Assert.Equal(4, s.DisplayTime);
			Assert.Equal(0, s.EffectType);
			Assert.True(s.TrackChangeOnly);
			Assert.Equal(3, s.ScreenLocation);
			Assert.False(s.ActivateHotKeys);
			Assert.Equal((int)Keys.Right, s.NextHKKey);
			Assert.Equal(7, s.NextHKMod);
			Assert.Equal((int)Keys.Insert, s.PlayListHKKey);

			// Setters clamp: DisplayTime to 1..120, EffectType to 0..1, ScreenLocation to 0..4.
			// For example, 300 gives 120 and -1 gives 0.
			s.DisplayTime = 0; Assert.Equal(1, s.DisplayTime);
			s.DisplayTime = 300; Assert.Equal(120, s.DisplayTime);
			s.EffectType = -1; Assert.Equal(0, s.EffectType);
			s.EffectType = 5; Assert.Equal(1, s.EffectType);
			s.ScreenLocation = -1; Assert.Equal(0, s.ScreenLocation);
			s.ScreenLocation = 9; Assert.Equal(4, s.ScreenLocation);

			// These differ from both the defaults and the overwrites that follow, so only reading
			// them back from the registry passes.
			s.DisplayTime = 17; s.TrackChangeOnly = false; s.SearchSite = 1; s.PPHKKey = (int)Keys.F5;
			s.saveSettings();
			s.DisplayTime = 2; s.TrackChangeOnly = true; s.SearchSite = 0; s.PPHKKey = 0;
			s.loadSettings();
			Assert.Equal(17, s.DisplayTime);
			Assert.False(s.TrackChangeOnly);
			Assert.Equal(1, s.SearchSite);
			Assert.Equal((int)Keys.F5, s.PPHKKey);
		}
	}
}
