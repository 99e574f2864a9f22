using System;
using System.Drawing;
using System.Windows.Forms;

namespace tnpApp
{
    /// <summary>
    /// Small always-on-top message popup for shortcut and menu confirmations. It fades in without
    /// taking focus, holds for MIN_TIMEOUT and fades out by itself.
    /// </summary>
    public class HotKeyNotificationForm : AniTransForm
    {
        private System.Windows.Forms.Label messageLbl;

        public HotKeyNotificationForm()
        {
            InitializeComponent();

            Effect = new FadeEffect();
            StaticTicks = MIN_TIMEOUT / TIMER_TICK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.messageLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // messageLbl
            // 
            this.messageLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageLbl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.messageLbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(227)), ((System.Byte)(227)), ((System.Byte)(227)));
            this.messageLbl.Name = "messageLbl";
            this.messageLbl.TabIndex = 0;
            this.messageLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.messageLbl.UseMnemonic = false;
            // 
            // HotKeyNotificationForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(61)), ((System.Byte)(61)), ((System.Byte)(61)));
            this.ClientSize = new System.Drawing.Size(180, 44);
            this.ControlBox = false;
            this.Controls.Add(this.messageLbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HotKeyNotificationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NotifyTunes";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Shows the text, a second line where it holds \n, in the centre of the working area.
        /// A new message replaces one still showing and starts its time again.
        /// </summary>
        public void updateDisplayMessage(string message)
        {
            hideForm();
            messageLbl.Text = message;

            Rectangle workArea = Screen.GetWorkingArea(new System.Drawing.Point(0, 0));
            this.DesktopLocation = new System.Drawing.Point(workArea.Left + (workArea.Width - this.Width) / 2, workArea.Top + (workArea.Height - this.Height) / 2);

            displayForm();
        }
    }
}
