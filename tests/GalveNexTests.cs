/*
 * Drives the GalveNex controls on the UI thread. Choosing each location by button and by menu must
 * check and colour only its button and report the change. RatingStars must show the right number
 * of full stars for a rating.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GalveNex;
using Xunit;

namespace Tests
{
	public class GalveNexTests
	{
		/// <summary>
		/// The test expects the buttons in ScreenLocation order: index i is the button for location
		/// i.
		/// </summary>
		private static CheckBox[] Buttons(ScreenLocationSelector selector)
		{
			return Priv.Get<CheckBox[]>(selector, "locationOptions");
		}

		[Fact]
		public void EachSelectionChecksExactlyItsButtonAndTellsTheHandlerTheNewLocation()
		{
			Ui.Run(() => {
				ScreenLocationSelector selector = new ScreenLocationSelector();
				selector.SelectedColor = Color.Gold;
				List<string> changes = new List<string>();
				// The current ScreenLocation is also recorded when the handler is called. The
				// expected "new was old" text therefore requires the handler to run before the
				// property changes.
				selector.OnChangeEventHandler = location => changes.Add(location + " was " + selector.ScreenLocation);
				string[] menu = { "topLeftMI_Click", "topRightMI_Click", "centreMI_Click", "bottomRightMI_Click", "bottomLeftMI_Click" };
				for (int i = 0; i < 5; i++) {
					foreach (bool byMenu in new bool[] { false, true }) {
						ScreenLocation before = selector.ScreenLocation;
						if (byMenu)
							Priv.Call(selector, menu[i], null, EventArgs.Empty);
						else
							Priv.Call(selector, "locationCheck_Click", Buttons(selector)[i], EventArgs.Empty);
						Assert.Equal((ScreenLocation)i, selector.ScreenLocation);
						Assert.Equal((ScreenLocation)i + " was " + before, changes[changes.Count - 1]);
						for (int b = 0; b < 5; b++) {
							Assert.Equal(b == i, Buttons(selector)[b].Checked);
							Assert.Equal(b == i, Buttons(selector)[b].BackColor == Color.Gold);
						}
					}
				}
				selector.ScreenLocation = ScreenLocation.TopRight;
				Assert.True(Buttons(selector)[1].Checked);
				Assert.False(Buttons(selector)[4].Checked);
				selector.Dispose();
			});
		}

		private static int FullStars(RatingStars stars)
		{
			int full = 0;
			// A star counts as full when its pixel (8,8) is gold (255, 215, 0).
			foreach (PictureBox pb in Priv.Get<PictureBox[]>(stars, "stars"))
				if (((Bitmap)pb.Image).GetPixel(8, 8).ToArgb() == Color.FromArgb(0xFF, 0xD7, 0).ToArgb())
					full++;
			return full;
		}

		[Fact]
		public void RatingMapsToStars()
		{
			Ui.Run(() => {
				RatingStars stars = new RatingStars();
				// Each pair is a rating and its full stars: one star per 20 points, rounded down
				// and held to 0..5. So 59 gives 2, 150 gives 5 and -5 gives 0.
				int[,] cases = { { 0, 0 }, { 19, 0 }, { 20, 1 }, { 59, 2 }, { 60, 3 }, { 100, 5 }, { 150, 5 }, { -5, 0 } };
				for (int i = 0; i < cases.GetLength(0); i++) {
					stars.Rating = cases[i, 0];
					Assert.Equal(cases[i, 1], FullStars(stars));
				}
				stars.Dispose();
			});
		}
	}
}
