namespace GalveNex 
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;
	
	public delegate void RatingChangeEventHandler(object sender, RatingChangeEventArgs e);

	/// <summary>
	/// Represents a rating between zero and five stars.
	/// </summary>
	public class RatingStars : System.Windows.Forms.UserControl
	{
		public event RatingChangeEventHandler ratingChange;

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList ratingsImageList;
		protected System.Windows.Forms.PictureBox[] stars;
		private int currentRating;

		public RatingStars()
		{
			// Must be enabled before BackColor becomes Transparent; without this style the control
			// rejects a transparent back colour.
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Overrides the Black set in InitializeComponent so the control's back colour is
			// transparent.
			this.BackColor = Color.Transparent;
			// The order must match the left-to-right positions (x = 0, 16, 32, 48, 64), because
			// setRating fills from index 0 and a click's star number comes from its index.
			stars = new PictureBox[5];
			stars[0] = pictureBox1;
			stars[1] = pictureBox2;
			stars[2] = pictureBox3;
			stars[3] = pictureBox4;
			stars[4] = pictureBox5;

			// Set them all to the empty star
			pictureBox1.Image = ratingsImageList.Images[0];
			pictureBox2.Image = ratingsImageList.Images[0];
			pictureBox3.Image = ratingsImageList.Images[0];
			pictureBox4.Image = ratingsImageList.Images[0];
			pictureBox5.Image = ratingsImageList.Images[0];

			// Holds whole stars, 0 to 5, not the 0 to 100 scale of Rating.
			currentRating = 0;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// I've no idea why we have to specifically paint the background here and nowhere else, but
		/// this allows us to put transparent stars onto the bottom left of posters, and around the 
		/// movie report window. If you can explain this, and why we only need to do it for the 
		/// background, and not whenever anything else is painted then your a better man than me.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		/// <summary>
		/// Sets the rating between 0 and 100
		/// </summary>
		public int Rating
		{
			// Write-only, and it raises no ratingChange. The division truncates: 100 gives 5
			// stars, 59 gives 2 and 19 gives 0.
			set
			{
				if (value < 0)
					value = 0;
				else if (value > 100)
					value = 100;

				// Set the stars to the supplied rating / 20
				this.setRating(value / 20);
			}
		}

		/// <summary>
		/// Sets the star images to reflect the supplied rating.
		/// </summary>
		/// <param name="rating">New rating</param>
		protected void setRating(int rating)
		{
			// Make sure it's bounded
			if (rating < 0)
				rating = 0;
			else if (rating > 5)
				rating = 5;

			// This is what was changed
			currentRating = rating;

			foreach (PictureBox pb in stars)
			{
				if (rating > 0)
				{
					// Set this star
					pb.Image = ratingsImageList.Images[1];
					// Counts down so exactly the first rating stars get the filled image and the
					// rest the empty one.
					rating--;
				}
				else
					pb.Image = ratingsImageList.Images[0];
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RatingStars));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.ratingsImageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox_Click);
			this.pictureBox1.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
			this.pictureBox1.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Location = new System.Drawing.Point(16, 0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(16, 16);
			this.pictureBox2.TabIndex = 1;
			this.pictureBox2.TabStop = false;
			this.pictureBox2.Click += new System.EventHandler(this.pictureBox_Click);
			this.pictureBox2.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
			this.pictureBox2.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
			// 
			// pictureBox3
			// 
			this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox3.Location = new System.Drawing.Point(32, 0);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(16, 16);
			this.pictureBox3.TabIndex = 2;
			this.pictureBox3.TabStop = false;
			this.pictureBox3.Click += new System.EventHandler(this.pictureBox_Click);
			this.pictureBox3.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
			this.pictureBox3.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
			// 
			// pictureBox4
			// 
			this.pictureBox4.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox4.Location = new System.Drawing.Point(48, 0);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(16, 16);
			this.pictureBox4.TabIndex = 3;
			this.pictureBox4.TabStop = false;
			this.pictureBox4.Click += new System.EventHandler(this.pictureBox_Click);
			this.pictureBox4.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
			this.pictureBox4.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
			// 
			// pictureBox5
			// 
			this.pictureBox5.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox5.Location = new System.Drawing.Point(64, 0);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(16, 16);
			this.pictureBox5.TabIndex = 4;
			this.pictureBox5.TabStop = false;
			this.pictureBox5.Click += new System.EventHandler(this.pictureBox_Click);
			this.pictureBox5.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
			this.pictureBox5.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
			// 
			// ratingsImageList
			// 
			this.ratingsImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.ratingsImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.ratingsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ratingsImageList.ImageStream")));
			this.ratingsImageList.TransparentColor = System.Drawing.Color.Empty;
			// 
			// RatingStars
			// 
			this.BackColor = Color.Black;
			this.Controls.Add(this.pictureBox5);
			this.Controls.Add(this.pictureBox4);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.Name = "RatingStars";
			this.Size = new System.Drawing.Size(80, 16);
			this.ResumeLayout(false);

		}
		#endregion

		protected void onRatingChange(RatingChangeEventArgs e)
		{
			if (ratingChange != null)
				ratingChange(this, e);
		}

		#region Event handlers

		private void pictureBox_Click(object sender, EventArgs e)
		{
			// Ends as the clicked star's 1-based position, e.g. 3 for pictureBox3.
			int rating = 0;

			foreach (PictureBox pb in stars)
			{
				rating++;
				if (pb == (PictureBox)sender)
				{
					break;
				}
			}

			// If we're clicking on the star which is currently selected, then assume we want to 
			// remove the rating.
			if (rating == this.currentRating)
				rating = 0;

			// Applied before the event so handlers see the updated stars. Clearing reports 0.
			this.setRating(rating);

			onRatingChange(new RatingChangeEventArgs(rating));

		}

		private void pictureBox_MouseEnter(object sender, EventArgs e)
		{
			// The stars cover the whole control, so their mouse events are re-raised as the
			// control's own. Moving between stars gives a leave followed by an enter.
			this.OnMouseEnter(e);
		}

		private void pictureBox_MouseLeave(object sender, EventArgs e)
		{
			this.OnMouseLeave(e);
		}

		#endregion
	}

	/// <summary>
	/// Event arguments for the rating change event.
	/// </summary>
	public class RatingChangeEventArgs : EventArgs
	{
		/// <summary>
		/// New rating set. Between 0 and 5.
		/// </summary>
		public int Rating
		{ 
			get { return this.newRating;} 
		}
		
		readonly int newRating = 0;

		public RatingChangeEventArgs(int r)
		{
			newRating = r;
		}
	}
}
