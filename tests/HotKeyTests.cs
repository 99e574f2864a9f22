/*
 * Checks SystemHotKey registration on the UI thread. A combination held by one SystemHotKey
 * reports as taken. Registering again moves the hold to the new combination, and removing gives it
 * back. The shortcut dialog's Test button is checked against the same rule, with its result read
 * from the label by field name.
 */
using System;
using System.Windows.Forms;
using MIVITRA.Utilities;
using tnpApp;
using Xunit;

namespace Tests
{
	/// <summary>SystemHotKey's rules and the shortcut dialog's Test button, on the user32 stand-in.</summary>
	public class HotKeyTests
	{
		/// <summary>
		/// True when the key, with the first two modifier flags set and alt as given, can still be
		/// registered; the answer comes from testHotKeyCombination on a new control.
		/// </summary>
		internal static bool Free(Keys key, bool alt)
		{
			return Ui.Run(() => SystemHotKey.testHotKeyCombination(new Control(), key, true, true, alt, false));
		}

		[Fact]
		public void TheTestButtonTellsAFreeCombinationFromATakenOne()
		{
			string free = null, taken = null;
			Ui.Run(() => {
				HotKeyDialog dialog = new HotKeyDialog();
				dialog.ControlMod = true;
				dialog.ShiftMod = true;
				dialog.SelectedKey = Keys.F9;
				dialog.Show();
				Button test = Priv.Get<Button>(dialog, "testHKButton");
				test.PerformClick();
				free = Priv.Text(dialog, "testResultLbl");
				// A second hot key takes the very combination the dialog holds, so the next Test
				// must report it taken and leave OK disabled.
				SystemHotKey other = new SystemHotKey(dialog, "Other");
				Assert.True(other.createHotKey(Keys.F9, true, true, false, false));
				test.PerformClick();
				taken = Priv.Text(dialog, "testResultLbl");
				Assert.False(Priv.Get<Button>(dialog, "okBtn").Enabled);
				other.Dispose();
				dialog.Dispose();
			});
			Assert.Equal("Valid combination", free);
			Assert.Equal("Invalid combination", taken);
		}

		[Fact]
		public void CreateReRegistersAndRemoveReleases()
		{
			Ui.Run(() => {
				Control window = new Control();
				SystemHotKey hk = new SystemHotKey(window, "Next track");
				// Removing a key that was never registered still returns true.
				Assert.True(hk.removeHotKey());
				Assert.False(hk.createHotKey(Keys.None, true, false, false, false));

				Assert.True(hk.createHotKey(Keys.F7, true, true, false, false));
				Assert.False(Free(Keys.F7, false));
				Assert.True(hk.createHotKey(Keys.F8, SystemHotKey.KeyModifiers.Control | SystemHotKey.KeyModifiers.Shift | SystemHotKey.KeyModifiers.Alt));
				Assert.True(Free(Keys.F7, false));
				Assert.False(Free(Keys.F8, true));

				Assert.True(hk.removeHotKey());
				Assert.True(Free(Keys.F8, true));
				hk.Dispose();
			});
		}
	}
}
