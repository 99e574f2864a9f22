// A short example of the GalveNex controls: a ScreenLocationSelector and a RatingStars on a form,
// each change printed on the console.
using System;
using System.Drawing;
using System.Windows.Forms;
using GalveNex;

namespace GalveNexExample
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Form form = new Form();
			form.Text = "GalveNex example";
			form.ClientSize = new Size(220, 150);

			ScreenLocationSelector selector = new ScreenLocationSelector();
			selector.Location = new Point(10, 10);
			selector.SelectedColor = Color.Gold;
			selector.OnChangeEventHandler = location => Console.WriteLine("location: " + location);
			form.Controls.Add(selector);

			RatingStars stars = new RatingStars();
			stars.Location = new Point(10, 124);
			stars.ratingChange += (sender, e) => Console.WriteLine("rating: " + e.Rating);
			form.Controls.Add(stars);

			// Set from code: selects the top right button.
			selector.ScreenLocation = ScreenLocation.TopRight;
			Application.Run(form);
		}
	}
}
