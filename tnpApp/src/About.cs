/*
 * Builds a fixed-size About dialog that shows the program version at construction and the iTunes
 * version only once a caller sets iTunesVersion; until then that label reads "iTunes not
 * connected".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tnpApp
{
	/// <summary>
	/// About box opened from the tray menu: the program's version and, when connected, the
	/// version of iTunes.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label titleLbl;
		private System.Windows.Forms.Label versionLbl;
		private System.Windows.Forms.Label iTunesVersionLbl;
		private System.Windows.Forms.Button okBtn;

		public About()
		{
			// This must run first, because the label fields stay null until it creates them.
			InitializeComponent();

			versionLbl.Text = "Version " + NowPlayingMainWnd.CURRENTVER.ToString();
		}

		public string iTunesVersion
		{
			set
			{
				iTunesVersionLbl.Text = "iTunes version " + value;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.titleLbl = new System.Windows.Forms.Label();
			this.versionLbl = new System.Windows.Forms.Label();
			this.iTunesVersionLbl = new System.Windows.Forms.Label();
			this.okBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// titleLbl
			// 
			this.titleLbl.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.titleLbl.Location = new System.Drawing.Point(16, 16);
			this.titleLbl.Name = "titleLbl";
			this.titleLbl.Size = new System.Drawing.Size(256, 24);
			this.titleLbl.TabIndex = 0;
			this.titleLbl.Text = "NotifyTunes";
			// 
			// versionLbl
			// 
			this.versionLbl.Location = new System.Drawing.Point(16, 48);
			this.versionLbl.Name = "versionLbl";
			this.versionLbl.Size = new System.Drawing.Size(256, 16);
			this.versionLbl.TabIndex = 1;
			// 
			// iTunesVersionLbl
			// 
			this.iTunesVersionLbl.Location = new System.Drawing.Point(16, 68);
			this.iTunesVersionLbl.Name = "iTunesVersionLbl";
			this.iTunesVersionLbl.Size = new System.Drawing.Size(256, 16);
			this.iTunesVersionLbl.TabIndex = 2;
			this.iTunesVersionLbl.Text = "iTunes not connected";
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okBtn.Location = new System.Drawing.Point(197, 96);
			this.okBtn.Name = "okBtn";
			this.okBtn.TabIndex = 3;
			this.okBtn.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.okBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 132);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.iTunesVersionLbl);
			this.Controls.Add(this.versionLbl);
			this.Controls.Add(this.titleLbl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About NotifyTunes";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
