/*
 * Exercises the options dialog, popup placement, search messages and global hot keys on the
 * running program from ProgramFixture. Modal dialogs are driven through Ui.WithDialog. Settings
 * are changed on Settings.Instance and applied with the window's updateComponents. Real key
 * presses go through xdotool, so hot keys arrive as system input. Results are read from the
 * registry, the popup, the message form or the player's printed lines.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalveNex;
using Microsoft.Win32;
using MIVITRA.Utilities;
using Solrenex.Utilities;
using tnpApp;
using Xunit;

namespace Tests
{
	/// <summary>Options, the popup's rules, search and the program's own messages.</summary>
	public class ProgramJobTests : IClassFixture<ProgramFixture>
	{
		private ProgramFixture f;

		public ProgramJobTests(ProgramFixture fixture)
		{
			f = fixture;
		}

		/// <summary>
		/// Sends the keys through xdotool and fails the test if the tool reports an error.
		/// </summary>
		private static void Press(string keys)
		{
			System.Diagnostics.Process p = System.Diagnostics.Process.Start("xdotool", "key " + keys);
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}

		private HotKeyNotificationForm Message
		{
			get { return Priv.Get<HotKeyNotificationForm>(f.Window, "hkMessageForm"); }
		}

		[Fact]
		public void OptionsOkSavesEverySettingAndAppliesIt()
		{
			// As at a first start: an empty key and the defaults.
			Registry.CurrentUser.DeleteSubKeyTree(Settings.regKey, false);
			// Reloads so the options dialog starts from the defaults rather than from what earlier
			// tests left.
			Settings.Instance.loadSettings();
			Ui.WithDialog<NPOptionsDlg>(() => f.Click("optionsMI_Click"), dlg => {
				dlg.DisplayLocation = ScreenLocation.TopLeft;
				dlg.DisplayTime = 9;
				dlg.SlideEffect = true;
				dlg.DisplayTrackChangeOnly = false;
				dlg.SearchSelectionIndex = 2;
				dlg.ActivateHotKeys = false;
				dlg.CheckingInterval = VersionChecker.CheckInterval.Monthly;
				Priv.Get<Button>(dlg, "okBtn").PerformClick();
			});
			RegistryKey key = Registry.CurrentUser.OpenSubKey(Settings.regKey);
			// The stored numbers follow the chosen options: TopLeft as 0, the slide effect as 1
			// and the unticked flag as 0.
			Assert.Equal(0, key.GetValue("ScreenLocation"));
			Assert.Equal(9, key.GetValue("DisplayTime"));
			Assert.Equal(1, key.GetValue("EffectType"));
			Assert.Equal(0, key.GetValue("TrackChangeOnly"));
			Assert.Equal(2, key.GetValue("srchSite"));
			Assert.Equal(NotificationPopupWnd.NotifyLocation.TopLeft, f.Popup.DisplayLocation);
			Assert.IsType<SlideEffect>(f.Popup.Effect);
			Assert.False(NowPlaying.Instance.TrackChangeOnly);
			Assert.Equal(VersionChecker.CheckInterval.Monthly, Priv.Get<VersionChecker>(f.Window, "versionCheck").Interval);

			// Cancel changes nothing.
			Ui.WithDialog<NPOptionsDlg>(() => f.Click("optionsMI_Click"), dlg => {
				dlg.DisplayTime = 30;
				dlg.DisplayLocation = ScreenLocation.Centre;
				Priv.Get<Button>(dlg, "cancelBtn").PerformClick();
			});
			Assert.Equal(9, Settings.Instance.DisplayTime);
			Assert.Equal(NotificationPopupWnd.NotifyLocation.TopLeft, f.Popup.DisplayLocation);
			Assert.Equal(9, Registry.CurrentUser.OpenSubKey(Settings.regKey).GetValue("DisplayTime"));
		}

		[Fact]
		public void ChoosingCentreForcesFade()
		{
			Ui.Run(() => {
				NPOptionsDlg dlg = new NPOptionsDlg();
				dlg.SlideEffect = true;
				dlg.DisplayLocation = ScreenLocation.Centre;
				Assert.False(dlg.SlideEffect);
				// Setting Centre clears the slide choice and locks the effect box; any other place
				// unlocks it again.
				Assert.False(Priv.Get<ComboBox>(dlg, "displayEffectCombo").Enabled);
				dlg.DisplayLocation = ScreenLocation.BottomLeft;
				Assert.True(Priv.Get<ComboBox>(dlg, "displayEffectCombo").Enabled);
				dlg.Dispose();
			});
		}

		[Fact]
		public void ThePopupShowsAtEachLocationAndNowPlayingShowsItAgain()
		{
			f.Play(1, "Morning Light");
			NotificationPopupWnd.NotifyLocation[] expected = {
				NotificationPopupWnd.NotifyLocation.TopLeft, NotificationPopupWnd.NotifyLocation.TopRight,
				NotificationPopupWnd.NotifyLocation.Centre, NotificationPopupWnd.NotifyLocation.BottomRight,
				NotificationPopupWnd.NotifyLocation.BottomLeft };
			// Every expected position is computed within the working area of the screen that holds
			// the origin.
			Rectangle area = Screen.GetWorkingArea(new Point(0, 0));
			for (int i = 0; i < 5; i++) {
				// Settings index i maps to expected[i]; effect 0 gives the fade.
				Settings.Instance.ScreenLocation = i;
				Settings.Instance.EffectType = 0;
				Ui.Run(() => Priv.Call(f.Window, "updateComponents"));
				Assert.Equal(expected[i], f.Popup.DisplayLocation);
				Assert.IsType<FadeEffect>(f.Popup.Effect);
				f.Click("notifyIcon_Click");
				Assert.True(Ui.WaitFor(() => f.Popup.Visible));
				Rectangle shown = Ui.Run(() => f.Popup.DesktopBounds);
				// Left places use area.Left, centred ones half the spare room, and right ones
				// area.Right minus the width minus 1. For an area from 0 to 1024 and a popup 300
				// wide, that gives 0, 362 or 723. Y follows the same rule with top, centre and
				// bottom.
				Assert.Equal(i == 0 || i == 4 ? area.Left : i == 2 ? area.Left + (area.Width - shown.Width) / 2 : area.Right - shown.Width - 1, shown.X);
				Assert.Equal(i < 2 ? area.Top : i == 2 ? area.Top + (area.Height - shown.Height) / 2 : area.Bottom - shown.Height - 1, shown.Y);
			}

			// Its close mark hides it.
			Ui.Run(() => Priv.Call(f.Popup, "closeLbl_Click", null, EventArgs.Empty));
			Assert.False(Ui.Run(() => f.Popup.Visible));
		}

		[Fact]
		public void SearchWithoutATrackOrArtistSaysWhy()
		{
			f.Play(3, "Untitled Demo");
			f.Click("amazonSearchMI_Click");
			// Track 3 has no artist, so search answers with a message instead of opening anything.
			Assert.True(Ui.WaitFor(() => Message.Visible && Priv.Text(Message, "messageLbl") == "Unable to search\nNo Artist"));
			int mark = f.ITunes.Count;
			f.ITunes.Send("stop");
			Assert.True(f.ITunes.WaitForLine("event stop", mark));
			// Waiting for the stop event and then for CurrentTrack to clear ensures the second
			// search sees no track.
			Assert.True(Ui.WaitFor(() => NowPlaying.Instance.CurrentTrack == null));
			f.Click("amazonSearchMI_Click");
			Assert.True(Ui.WaitFor(() => Priv.Text(Message, "messageLbl") == "Unable to search\nNo track playing"));
			Assert.False(BrowserStart.SearchArtist("", BrowserStart.SearchCountry.US));
			Assert.False(BrowserStart.SearchArtist(null, BrowserStart.SearchCountry.US));
		}

		[Fact]
		public void AHotKeyDoesItsActionOnlyWhileActivated()
		{
			f.Play(1, "Morning Light");
			Settings.Instance.ActivateHotKeys = true;
			Settings.Instance.DisplayConfirmation = true;
			Settings.Instance.NextHKKey = (int)Keys.Right;
			Settings.Instance.NextHKMod = 7;
			Settings.Instance.PPHKKey = (int)Keys.P;
			Settings.Instance.PPHKMod = 7;
			// updateComponents registers the shortcuts from these settings, so the presses below
			// can reach them.
			Ui.Run(() => Priv.Call(f.Window, "updateComponents"));
			int mark = f.ITunes.Count;
			Press("ctrl+shift+alt+Right");
			Assert.True(f.ITunes.WaitForLine("current 2. Evening Rain", mark));
			// DisplayConfirmation makes the action also show its name in the message form.
			Assert.True(Ui.WaitFor(() => Message.Visible && Priv.Text(Message, "messageLbl") == "Next track"));
			Press("ctrl+shift+alt+p");
			Assert.True(f.ITunes.WaitForLine("stopped", mark));

			// Turned off, the keys are given back and do nothing; turned on again, they work.
			Settings.Instance.ActivateHotKeys = false;
			Ui.Run(() => Priv.Call(f.Window, "updateComponents"));
			// Deactivating releases the registration, so the same combination tests free again.
			Assert.True(HotKeyTests.Free(Keys.Right, true));
			mark = f.ITunes.Count;
			Press("ctrl+shift+alt+Right");
			Settings.Instance.ActivateHotKeys = true;
			Ui.Run(() => Priv.Call(f.Window, "updateComponents"));
			Press("ctrl+shift+alt+p");
			// The Right press while off must not have moved the track: play/pause resumes track 2,
			// and no "current" line appears after mark.
			Assert.True(f.ITunes.WaitForLine("playing 2. Evening Rain", mark));
			Assert.False(f.ITunes.WaitForLine("current", mark, 0));
		}

		[Fact]
		public void AnEditedShortcutWorksWithItsNewKeys()
		{
			f.Play(1, "Morning Light");
			Settings.Instance.ActivateHotKeys = true;
			Settings.Instance.NextHKKey = (int)Keys.Right;
			Settings.Instance.NextHKMod = 7;
			Ui.Run(() => Priv.Call(f.Window, "updateComponents"));
			Ui.WithDialog<NPOptionsDlg>(() => f.Click("optionsMI_Click"), dlg => {
				// The second tab holds the shortcut list; selecting the next-track key lets Edit
				// open its dialog.
				Priv.Get<TabControl>(dlg, "tabControl1").SelectedIndex = 1;
				ListBox list = Priv.Get<ListBox>(dlg, "shortcutList");
				list.SelectedItem = Priv.Get<SystemHotKey>(f.Window, "nextHK");
				// Armed inside the options dialog's loop, this timer fires within the nested
				// shortcut dialog that Edit opens; it clears Alt, picks N and confirms.
				Ui.WhenOpen<HotKeyDialog>(hk => {
					hk.AltMod = false;
					hk.SelectedKey = Keys.N;
					Priv.Get<Button>(hk, "okBtn").PerformClick();
				});
				Priv.Get<Button>(dlg, "editShortcutBtn").PerformClick();
				Priv.Get<Button>(dlg, "okBtn").PerformClick();
			});
			// OK saved the new key, so ctrl+shift+n must now move to the next track.
			Assert.Equal((int)Keys.N, Settings.Instance.NextHKKey);
			int mark = f.ITunes.Count;
			Press("ctrl+shift+n");
			Assert.True(f.ITunes.WaitForLine("current 2. Evening Rain", mark));
		}
	}
}
