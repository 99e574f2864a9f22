/*
 * Shows a borderless, topmost popup with the current track's title, album, artist, year, playlist,
 * cover art and star rating, placed at a chosen corner or the centre of a screen's working area.
 * Callers push track data through write-only properties, which put placeholder text in place of
 * empty input, then call displayForm or initFormHandle; both compute the position before handing
 * off to the base class. The form and every control on it set MouseInWindow on mouse enter and
 * leave, then repaint. The close label calls hideForm, the search label asks the parent window to
 * search, and rating changes go to NowPlaying.Instance.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace tnpApp
{
    public class NotificationPopupWnd : AniTransForm
    {
        #region Component members
        /// <summary>
        /// The background image and Fuchsia transparency give the window its outline, so these
        /// controls are positioned within the form's 250x110 client area.
        /// </summary>
        private System.Windows.Forms.Label closeLbl;
        private System.Windows.Forms.PictureBox trackImageBox;
        private System.Windows.Forms.Label trackNameLbl;
        private System.Windows.Forms.Label albumLbl;
        private System.Windows.Forms.Label artistLbl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label searchlabel;
        private GalveNex.RatingStars ratingStars;

        #endregion

        #region Private data members
        /// <summary>
        /// Current display location type
        /// </summary>
        protected NotifyLocation currentLocationType;

        /// <summary>
        /// Number of ticks the notification form will remain
        /// </summary>
        protected int staticDisplayTime;
        #endregion

        #region Public enumerators
        /// <summary>
        /// NPWnd location locations
        /// </summary>
        public enum NotifyLocation : int
        {
            TopLeft,
            TopRight,
            Centre,
			BottomRight,
            BottomLeft
        } //end NotifyLocation

		/// <summary>
		/// imageList1 is built with components as its container, so Dispose releases it.
		/// </summary>
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// noImageLbl sits under trackImageBox at almost the same spot; trackImageBox is added to
		/// Controls first, so it is in front, and hiding it reveals this placeholder text.
		/// </summary>
		private System.Windows.Forms.Label noImageLbl;
		private System.Windows.Forms.Label yearLbl;
		private System.Windows.Forms.Label playListLbl;
        #endregion		

        /// <summary>
        /// p is kept in parent for the search label's click and must be set when that label is
        /// clicked.
        /// </summary>
        public NotificationPopupWnd(NowPlayingMainWnd p)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

			// default to hidden
			CurrentDisplayState = DisplayState.Hidden;

            // default static (display) time
			StaticTicks = 40;

			// defualt location
			currentLocationType = NotifyLocation.BottomRight;

			// default mouse in window to false
			MouseInWindow = false;

			// This must run after InitializeComponent, because that is where BackgroundImage is
			// loaded. Fuchsia is also the form's BackColor and TransparencyKey.
			this.Region = calcRegion(this.BackgroundImage as Bitmap, Color.Fuchsia);

			// keep reference to parent form
			parent = p;

        } //end constructor

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // components holds imageList1 and toolTip1, both created with it as their
                // container; controls in Controls are released by the base form.
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NotificationPopupWnd));
			this.closeLbl = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.trackImageBox = new System.Windows.Forms.PictureBox();
			this.trackNameLbl = new System.Windows.Forms.Label();
			this.albumLbl = new System.Windows.Forms.Label();
			this.artistLbl = new System.Windows.Forms.Label();
			this.yearLbl = new System.Windows.Forms.Label();
			this.noImageLbl = new System.Windows.Forms.Label();
			this.playListLbl = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.ratingStars = new GalveNex.RatingStars();
			this.searchlabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// closeLbl
			// 
			this.closeLbl.BackColor = System.Drawing.Color.Transparent;
			this.closeLbl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.closeLbl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.closeLbl.Location = new System.Drawing.Point(233, 7);
			this.closeLbl.Name = "closeLbl";
			this.closeLbl.Size = new System.Drawing.Size(10, 10);
			this.closeLbl.TabIndex = 0;
			this.closeLbl.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.toolTip1.SetToolTip(this.closeLbl, "Close");
			this.closeLbl.Click += new System.EventHandler(this.closeLbl_Click);
			this.closeLbl.MouseEnter += new System.EventHandler(this.closeLbl_MouseEnter);
			this.closeLbl.MouseLeave += new System.EventHandler(this.closeLbl_MouseLeave);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(10, 10);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// trackImageBox
			// 
			this.trackImageBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(61)), ((System.Byte)(61)), ((System.Byte)(61)));
			this.trackImageBox.Location = new System.Drawing.Point(8, 24);
			this.trackImageBox.Name = "trackImageBox";
			this.trackImageBox.Size = new System.Drawing.Size(80, 80);
			this.trackImageBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.trackImageBox.TabIndex = 1;
			this.trackImageBox.TabStop = false;
			this.toolTip1.SetToolTip(this.trackImageBox, "Cover Art");
			this.trackImageBox.Visible = false;
			this.trackImageBox.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.trackImageBox.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// trackNameLbl
			// 
			this.trackNameLbl.BackColor = System.Drawing.Color.Transparent;
			this.trackNameLbl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.trackNameLbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(227)), ((System.Byte)(227)), ((System.Byte)(227)));
			this.trackNameLbl.Location = new System.Drawing.Point(92, 26);
			this.trackNameLbl.Name = "trackNameLbl";
			this.trackNameLbl.Size = new System.Drawing.Size(150, 28);
			this.trackNameLbl.TabIndex = 2;
			this.trackNameLbl.Text = "Track";
			this.trackNameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.trackNameLbl, "Track");
			this.trackNameLbl.UseMnemonic = false;
			this.trackNameLbl.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.trackNameLbl.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// albumLbl
			// 
			this.albumLbl.BackColor = System.Drawing.Color.Transparent;
			this.albumLbl.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.albumLbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(227)), ((System.Byte)(227)), ((System.Byte)(227)));
			this.albumLbl.Location = new System.Drawing.Point(92, 57);
			this.albumLbl.Name = "albumLbl";
			this.albumLbl.Size = new System.Drawing.Size(150, 12);
			this.albumLbl.TabIndex = 3;
			this.albumLbl.Text = "Album";
			this.toolTip1.SetToolTip(this.albumLbl, "Album");
			this.albumLbl.UseMnemonic = false;
			this.albumLbl.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.albumLbl.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// artistLbl
			// 
			this.artistLbl.BackColor = System.Drawing.Color.Transparent;
			this.artistLbl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.artistLbl.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.artistLbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(227)), ((System.Byte)(227)), ((System.Byte)(227)));
			this.artistLbl.Location = new System.Drawing.Point(92, 70);
			this.artistLbl.Name = "artistLbl";
			this.artistLbl.Size = new System.Drawing.Size(138, 12);
			this.artistLbl.TabIndex = 4;
			this.artistLbl.Text = "Artist";
			this.toolTip1.SetToolTip(this.artistLbl, "Artist - Click to search Amazon for other titles by this artist");
			this.artistLbl.UseMnemonic = false;
			this.artistLbl.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.artistLbl.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// yearLbl
			// 
			this.yearLbl.BackColor = System.Drawing.Color.Transparent;
			this.yearLbl.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.yearLbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(227)), ((System.Byte)(227)), ((System.Byte)(227)));
			this.yearLbl.Location = new System.Drawing.Point(92, 90);
			this.yearLbl.Name = "yearLbl";
			this.yearLbl.Size = new System.Drawing.Size(33, 14);
			this.yearLbl.TabIndex = 5;
			this.yearLbl.Text = "[8888]";
			this.toolTip1.SetToolTip(this.yearLbl, "Year");
			this.yearLbl.UseMnemonic = false;
			this.yearLbl.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.yearLbl.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// noImageLbl
			// 
			this.noImageLbl.BackColor = System.Drawing.Color.Transparent;
			this.noImageLbl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.noImageLbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(227)), ((System.Byte)(227)), ((System.Byte)(227)));
			this.noImageLbl.Location = new System.Drawing.Point(6, 24);
			this.noImageLbl.Name = "noImageLbl";
			this.noImageLbl.Size = new System.Drawing.Size(80, 80);
			this.noImageLbl.TabIndex = 7;
			this.noImageLbl.Text = "No Artwork Available";
			this.noImageLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.noImageLbl.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.noImageLbl.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// playListLbl
			// 
			this.playListLbl.BackColor = System.Drawing.Color.Transparent;
			this.playListLbl.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.playListLbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(227)), ((System.Byte)(227)), ((System.Byte)(227)));
			this.playListLbl.Location = new System.Drawing.Point(105, 4);
			this.playListLbl.Name = "playListLbl";
			this.playListLbl.Size = new System.Drawing.Size(118, 16);
			this.playListLbl.TabIndex = 10;
			this.playListLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.toolTip1.SetToolTip(this.playListLbl, "Current playlist");
			this.playListLbl.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.playListLbl.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// ratingStars
			// 
			this.ratingStars.BackColor = System.Drawing.Color.Black;
			this.ratingStars.Location = new System.Drawing.Point(162, 87);
			this.ratingStars.Name = "ratingStars";
			this.ratingStars.Size = new System.Drawing.Size(80, 16);
			this.ratingStars.TabIndex = 11;
			this.toolTip1.SetToolTip(this.ratingStars, "Track Rating");
			this.ratingStars.ratingChange += new GalveNex.RatingChangeEventHandler(this.ratingStars_ratingChange);
			this.ratingStars.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.ratingStars.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// searchlabel
			// 
			this.searchlabel.BackColor = System.Drawing.Color.Transparent;
			this.searchlabel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.searchlabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.searchlabel.Location = new System.Drawing.Point(233, 72);
			this.searchlabel.Name = "searchlabel";
			this.searchlabel.Size = new System.Drawing.Size(10, 10);
			this.searchlabel.TabIndex = 12;
			this.searchlabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.toolTip1.SetToolTip(this.searchlabel, "Search Amazon for music by this artist");
			this.searchlabel.Click += new System.EventHandler(this.searchlabel_Click);
			this.searchlabel.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.searchlabel.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			// 
			// NotificationPopupWnd
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Fuchsia;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(250, 110);
			this.ControlBox = false;
			this.Controls.Add(this.searchlabel);
			this.Controls.Add(this.ratingStars);
			this.Controls.Add(this.playListLbl);
			this.Controls.Add(this.yearLbl);
			this.Controls.Add(this.artistLbl);
			this.Controls.Add(this.albumLbl);
			this.Controls.Add(this.trackNameLbl);
			this.Controls.Add(this.closeLbl);
			this.Controls.Add(this.trackImageBox);
			this.Controls.Add(this.noImageLbl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NotificationPopupWnd";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Now Playing - (NotifyTunes)";
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.Color.Fuchsia;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.NotificationPopupWnd_Paint);
			this.MouseEnter += new System.EventHandler(this.NotificationPopupWnd_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.NotificationPopupWnd_MouseLeave);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public properties
        /// <summary>
        /// Gets and sets the notification form display location
        /// </summary>
        public NotifyLocation DisplayLocation
        {
            // Only setLocation reads this, so a new value takes effect at the next displayForm or
            // initFormHandle call, not while the popup is already showing.
            get { return currentLocationType; }
            set { currentLocationType = value; }
        } //end DisplayLocation

		#region Track information
        /// <summary>
        /// After verifying a valid string, sets the artist label
        /// </summary>
        public string Artist
        {
            set
            {
				// Null or empty text shows "Unknown Artist"; whitespace-only text passes the check
				// and is shown as given.
				if (value != null && value.Length > 0)
					this.artistLbl.Text = value;
				else
					this.artistLbl.Text = "Unknown Artist";
            }
        } //end Artist property

        /// <summary>
        /// After verifying a valie string, sets the track label
        /// </summary>
        public string Track
        {
            set
            {
				if (value != null && value.Length > 0)
					this.trackNameLbl.Text = value;
				else
					this.trackNameLbl.Text = "Unknown Track";
            }
        } //end Track property

        /// <summary>
        /// After verifying a valid sring, sets the album lable
        /// </summary>
        public string Album
        {
            set
            {
				if (value != null && value.Length > 0)
					this.albumLbl.Text = value;
				else
					this.albumLbl.Text = "Unknown Album";
            }
        } //end Album property

        /// <summary>
        /// After verifying a valid year, sets the year label
        /// </summary>
        public int Year
        {
            set
            {
				// Zero or a negative year blanks the label, so 0 becomes "" rather than "0".
				if (value > 0)
					this.yearLbl.Text = value.ToString();
				else
					this.yearLbl.Text = "";
            }
        } //end Year property

		public int Rating
		{
			set
			{
				// The value goes to the rating control unchecked; any range rule belongs to that
				// control.
				ratingStars.Rating = value;
			}
		}

        /// <summary>
        /// Sets the artwork image
        /// </summary>
        public Image Artwork
        {
            // A null image simply clears the picture; whether the box shows at all is set
            // separately through DisplayArtwork.
            set { this.trackImageBox.Image = value; }
        } //end Artwork property

        /// <summary>
        /// Gets or sets whether artwork is displayed
        /// </summary>
        public bool DisplayArtwork
        {
			get
			{
				return this.trackImageBox.Visible;
			}
            set
            {
				// Hiding the picture box uncovers noImageLbl beneath it.
				this.trackImageBox.Visible = value;
            }
        } //end DisplayArtwork property

        public string PlayList
        {
            set
            {
                // Unlike the other text properties, an empty playlist gives a blank label with no
                // placeholder.
                if (value != null && value.Length > 0)
                    this.playListLbl.Text = value;
                else
                    this.playListLbl.Text = "";
            }
        }

		public bool DisplayRating
		{
			set
			{
				// Hiding the stars also stops their ratingChange events, since a hidden control
				// takes no clicks.
				this.ratingStars.Visible = value;
			}
		}


		#endregion
		#endregion

        #region Form event handlers
		private void closeLbl_Click(object sender, System.EventArgs e)
		{
			// hideForm comes from the base class, which takes over the hiding.
			hideForm();
		}

        /// <summary>
        /// Initialises the form before showing to the user
        /// </summary>
		public override void initFormHandle()
		{
            // Manual start position makes the DesktopLocation set in setLocation stick.
            // setLocation uses the working area of the screen holding point (0,0); for a 1280x1024
            // area and a 250x110 window, BottomRight gives x = 1280-250-1 = 1029 and y =
            // 1024-110-1 = 913, while Centre gives (515, 457).
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			// determine correct location for window, still invisible
			setLocation();

            // finally base initialisation
            base.initFormHandle();
		} //end initFormHandle

        /// <summary>
        /// Starts the notification popup window
        /// </summary>
        public override void displayForm()
        {
            // The position is computed again on every display, so a DisplayLocation change made
            // between popups is applied here before the base class shows the form.
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            // determine correct location for window, still invisible
            setLocation();

            // finally base initialisation
            base.displayForm();
        } //end displayForm
		#endregion

        #region Private methods
        /// <summary>
        /// Determines form desktop position
        /// </summary>
        protected void setLocation()
        {
            // get size of the current screen
			Rectangle workArea = Screen.GetWorkingArea(new System.Drawing.Point(0,0));

            // default to TopLeft
			Point notifyLoc = new System.Drawing.Point(workArea.Left, workArea.Top);

            // determine where popup should be
            if (DisplayLocation == NotifyLocation.TopRight)
                notifyLoc = new System.Drawing.Point(workArea.Right - this.DesktopBounds.Width - 1, workArea.Top);
            else if (DisplayLocation == NotifyLocation.BottomRight)
				notifyLoc = new System.Drawing.Point(workArea.Right - this.DesktopBounds.Width - 1, workArea.Bottom - this.DesktopBounds.Height - 1);
            else if (DisplayLocation == NotifyLocation.BottomLeft)
                notifyLoc = new System.Drawing.Point(workArea.Left, workArea.Bottom - this.DesktopBounds.Height - 1);
            else if (DisplayLocation == NotifyLocation.Centre)
                notifyLoc = new System.Drawing.Point(workArea.Left + (workArea.Width - this.DesktopBounds.Width) / 2, workArea.Top + (workArea.Height - this.DesktopBounds.Height) / 2);

            // set notification window location
            this.DesktopLocation = notifyLoc;
        } //end setLocation


		#endregion

        private void NotificationPopupWnd_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
        }


		#region Mouse Move stuff

		// For when the mouse moves over the close label
		private void closeLbl_MouseEnter(object sender, System.EventArgs e)
		{
			// Forwarding means hovering the close label still counts as being inside the window.
			NotificationPopupWnd_MouseEnter(sender, e);
		}

		// for when the mouse moves away from the close label
		private void closeLbl_MouseLeave(object sender, System.EventArgs e)
		{
			NotificationPopupWnd_MouseLeave(sender, e);
		}
		#endregion

		/// <summary>
		/// e.Rating goes straight to NowPlaying.Instance.changeCurrentTrackRating; the popup keeps
		/// no copy of it.
		/// </summary>
		private void ratingStars_ratingChange(object sender, GalveNex.RatingChangeEventArgs e)
		{
			// if we get here, a rating has been changed, so the Rating event is raised
			NowPlaying.Instance.changeCurrentTrackRating( e.Rating );
		}

		#region Mouse Move stuff

        private void NotificationPopupWnd_MouseEnter(object sender, System.EventArgs e)
        {
			// Moving from the form onto a child control raises the form's MouseLeave before the
			// child's MouseEnter, so the flag briefly reads false and then ends up true.
			this.MouseInWindow = true;
			System.Diagnostics.Trace.WriteLine("Mouse entered");
			// Invalidate asks for a repaint so the display can follow the new MouseInWindow value.
			Invalidate();
        }

		private void NotificationPopupWnd_MouseLeave(object sender, System.EventArgs e)
        {
            // Leaving one control for another in the same form is followed by that control's
            // MouseEnter, so only leaving the whole window leaves this false.
            MouseInWindow = false;
			System.Diagnostics.Trace.WriteLine("Mouse left");
			Invalidate();
		}

		// fired when clicked on
		private void searchlabel_Click(object sender, System.EventArgs e)
		{
			// The search itself is done by the parent window; this label only passes the click on.
			this.parent.fireAmazonSearch();
		}


		#endregion

		#region parent class
		/// <summary>
		/// Reference to the parent window
		/// </summary>
		protected tnpApp.NowPlayingMainWnd parent;
		#endregion

    } //end class
} //end namespace
