/*
 * Runs a tray-only window that polls for a running iTunes, connects to it through the NowPlaying
 * singleton, and shows a popup for each track it reports. The scan timer drives both reconnection
 * and the blinking tray icon, and it also refreshes the update-available tooltips.
 * updateContextMenu then applies the tooltip, the icon offset and the enabled state of the
 * playback menu items. Settings flow one way into the popup, the effects and the hotkeys through
 * updateComponents. Main calls the Load handler directly, because Application.Run is started
 * without a form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using iTunesLib;
using MIVITRA.Utilities;
using Solrenex.Utilities;
using GalveNex;
using tnpApp;


namespace tnpApp
{
	/// <summary>
	/// The form itself is never shown by this class; it exists to own the tray icon, the context
	/// menu, the timer and the window procedure that receives hotkey and end-of-session messages.
	/// </summary>
	public class NowPlayingMainWnd : System.Windows.Forms.Form
	{
		/// <summary>
		/// Parsed from the assembly's product version, so it must be a string that System.Version
		/// accepts. It is compared against the latest version reported by the version checker.
		/// </summary>
		public static System.Version CURRENTVER = new System.Version(System.Windows.Forms.Application.ProductVersion);
		private static string WAITING_TOOLTIP = "NotifyTunes (Waiting for iTunes)";
		private static string RUNNING_TOOLTIP = "NotifyTunes (iTunes running)";
		private static string UPDATE_TOOLTIP = " - Update Available: v";
		/// <summary>
		/// Indexes into notifyImages. Adding UPGRADE_OFFSET to any of these selects the matching
		/// icon in the update-available half of the array.
		/// </summary>
		private static int ACTIVE_ICON_1 = 0;
		private static int ACTIVE_ICON_2 = 1;
		private static int INACTIVE_ICON = 2;
		private static int UPGRADE_OFFSET = 3;
		/// <summary>
		/// Milliseconds between scans while disconnected or connected. RESCAN_INTERVAL, 20 s, is
		/// used only for the first wait after iTunes quits.
		/// </summary>
		private static int SCAN_INTERVAL = 5000;
		private static int RESCAN_INTERVAL = 20000;
		
		/// <summary>
		/// Standard Win32 message ids, matched in WndProc.
		/// </summary>
		private const int WM_QUERYENDSESSION = 0x0011;
		private const int WM_HOTKEY = 0x0312;
		private System.ComponentModel.IContainer components;
		
		//Top-Level display window
		protected NotificationPopupWnd popupWnd;
		private System.Windows.Forms.Timer scanTimer;
		private System.Windows.Forms.ContextMenu notifyContextMenu;
		private System.Windows.Forms.MenuItem exitSeparatorMI;
		private System.Windows.Forms.MenuItem exitMI;
		public System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		
		//HotKey management
		protected SystemHotKey playHK;
		protected SystemHotKey prevHK;
		protected SystemHotKey nextHK;
		protected SystemHotKey searchHK;
		protected SystemHotKey playPauseHK;
		
		//Used to change systray icon
		protected System.Drawing.Icon[] notifyImages;
		/// <summary>
		/// Either 0 or UPGRADE_OFFSET, set by updateContextMenu. Every icon lookup adds it, so the
		/// whole icon set switches at once.
		/// </summary>
		protected int imageOffset;
		
		//Update available
		private System.Windows.Forms.MenuItem optionsMI;
		private System.Windows.Forms.MenuItem optionsSeparatorMI;
		private System.Windows.Forms.MenuItem updateMI;
		/// <summary>
		/// Built only when the scan finds a newer version; until then both stay empty.
		/// </summary>
		protected string runningUpdateTooltip;
		protected string waitingUpdateTooltip;
		
		//Play options
		private System.Windows.Forms.MenuItem addToPlaylistMI;
		private System.Windows.Forms.MenuItem nextTrackMI;
		private System.Windows.Forms.MenuItem prevTrackMI;
		private System.Windows.Forms.MenuItem nowPlayingSeparatorMI;
		
		protected VersionChecker versionCheck;
		private System.Windows.Forms.MenuItem amazonSearchMI;
		private System.Windows.Forms.MenuItem nowPlayingMI;
		private System.Windows.Forms.MenuItem playControlsMI;
		private System.Windows.Forms.MenuItem playPauseMI;
		protected HotKeyNotificationForm hkMessageForm;
		
		public NowPlayingMainWnd()
		{
			// Must run first, because the context menu attached below is created inside
			// InitializeComponent.
			InitializeComponent();
			
			
			//Create NotifyIcon and add right-click menus
			notifyIcon = new System.Windows.Forms.NotifyIcon();
			notifyIcon.ContextMenu = notifyContextMenu;
			notifyIcon.Text = "NotifyTunes";
			
			notifyIcon.DoubleClick += new EventHandler(this.notifyIcon_Click);
			
			// The popup keeps a reference to this form, and Load later passes it to NowPlaying as
			// the invoke context.
			popupWnd = new NotificationPopupWnd(this);
			
			//Setup icon images
			notifyImages = new System.Drawing.Icon[6];
			System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			notifyImages[ACTIVE_ICON_1] = new System.Drawing.Icon(myAssembly.GetManifestResourceStream("tnpApp.systray-active.ico"));
			notifyImages[ACTIVE_ICON_2] = new System.Drawing.Icon(myAssembly.GetManifestResourceStream("tnpApp.systray-active.ico"));
			notifyImages[INACTIVE_ICON] = new System.Drawing.Icon(myAssembly.GetManifestResourceStream("tnpApp.systray-waiting.ico"));
			
			// Slots 0 and 1 are separate Icon objects from the same resource. scanTimer_Tick
			// compares by reference, so they still alternate, but only the update variant in slot
			// 4 looks different.
			notifyImages[ACTIVE_ICON_1 + UPGRADE_OFFSET] = new System.Drawing.Icon(myAssembly.GetManifestResourceStream("tnpApp.systray-active.ico"));
			notifyImages[ACTIVE_ICON_2 + UPGRADE_OFFSET] = new System.Drawing.Icon(myAssembly.GetManifestResourceStream("tnpApp.systray-active-ug.ico"));
			notifyImages[INACTIVE_ICON + UPGRADE_OFFSET] = new System.Drawing.Icon(myAssembly.GetManifestResourceStream("tnpApp.systray-waiting-ug.ico"));

			
			// Starts in the waiting state, since no connection exists until the first scan.
			notifyIcon.Icon = notifyImages[INACTIVE_ICON];
			
			notifyIcon.Visible = true;
			
			runningUpdateTooltip = "";
			waitingUpdateTooltip = "";
			imageOffset = 0;
			
			// Takes a product key, a registry path and the running version, from which it decides
			// whether LatestVersion is newer.
			versionCheck = new VersionChecker("notifytunes", @"Software\ELNERA Software\NotifyTunes", CURRENTVER);
			
			//create hotkeys
			playHK = new SystemHotKey(this , "Add to playlist");
			prevHK = new SystemHotKey(this, "Previous track");
			nextHK = new SystemHotKey(this, "Next track");
			searchHK = new SystemHotKey(this, "Search Amazon");
			playPauseHK = new SystemHotKey(this, "Toggle Play/Pause");
			
			hkMessageForm = new HotKeyNotificationForm();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The hotkey objects are not in the components container, so each one is disposed
			// explicitly.
			if (disposing)
			{
				playHK.Dispose();
				nextHK.Dispose();
				prevHK.Dispose();
				searchHK.Dispose();
				playPauseHK.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region Windows Forms Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NowPlayingMainWnd));
			this.scanTimer = new System.Windows.Forms.Timer(this.components);
			this.notifyContextMenu = new System.Windows.Forms.ContextMenu();
			this.nowPlayingMI = new System.Windows.Forms.MenuItem();
			this.nowPlayingSeparatorMI = new System.Windows.Forms.MenuItem();
			this.addToPlaylistMI = new System.Windows.Forms.MenuItem();
			this.playControlsMI = new System.Windows.Forms.MenuItem();
			this.playPauseMI = new System.Windows.Forms.MenuItem();
			this.nextTrackMI = new System.Windows.Forms.MenuItem();
			this.prevTrackMI = new System.Windows.Forms.MenuItem();
			this.amazonSearchMI = new System.Windows.Forms.MenuItem();
			this.optionsSeparatorMI = new System.Windows.Forms.MenuItem();
			this.optionsMI = new System.Windows.Forms.MenuItem();
			this.updateMI = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.exitSeparatorMI = new System.Windows.Forms.MenuItem();
			this.exitMI = new System.Windows.Forms.MenuItem();
			// 
			// scanTimer
			// 
			this.scanTimer.Enabled = true;
			this.scanTimer.Interval = 1000;
			this.scanTimer.Tick += new System.EventHandler(this.scanTimer_Tick);
			// 
			// notifyContextMenu
			// 
			this.notifyContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
						this.nowPlayingMI,
						this.nowPlayingSeparatorMI,
						this.addToPlaylistMI,
						this.playControlsMI,
						this.amazonSearchMI,
						this.optionsSeparatorMI,
						this.optionsMI,
						this.updateMI,
						this.aboutMenuItem,
						this.exitSeparatorMI,
						this.exitMI});
			// 
			// nowPlayingMI
			// 
			this.nowPlayingMI.DefaultItem = true;
			this.nowPlayingMI.Index = 0;
			this.nowPlayingMI.Text = "Now Playing...";
			this.nowPlayingMI.Click += new System.EventHandler(this.notifyIcon_Click);
			// 
			// nowPlayingSeparatorMI
			// 
			this.nowPlayingSeparatorMI.Index = 1;
			this.nowPlayingSeparatorMI.Text = "-";
			// 
			// addToPlaylistMI
			// 
			this.addToPlaylistMI.Enabled = false;
			this.addToPlaylistMI.Index = 2;
			this.addToPlaylistMI.Text = "Add To Playlist";
			this.addToPlaylistMI.Click += new System.EventHandler(this.addToPlaylistMI_Click);
			// 
			// playControlsMI
			// 
			this.playControlsMI.Enabled = false;
			this.playControlsMI.Index = 3;
			this.playControlsMI.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
						this.playPauseMI,
						this.nextTrackMI,
						this.prevTrackMI});
			this.playControlsMI.Text = "Play Controls...";
			this.playControlsMI.Visible = false;
			// 
			// playPauseMI
			// 
			this.playPauseMI.Enabled = false;
			this.playPauseMI.Index = 0;
			this.playPauseMI.Text = "Play/Pause";
			this.playPauseMI.Click += new System.EventHandler(this.playPauseMI_Click);
			// 
			// nextTrackMI
			// 
			this.nextTrackMI.Enabled = false;
			this.nextTrackMI.Index = 1;
			this.nextTrackMI.Text = "Next Track";
			this.nextTrackMI.Click += new System.EventHandler(this.nextTrackMI_Click);
			// 
			// prevTrackMI
			// 
			this.prevTrackMI.Enabled = false;
			this.prevTrackMI.Index = 2;
			this.prevTrackMI.Text = "Previous Track";
			this.prevTrackMI.Click += new System.EventHandler(this.prevTrackMI_Click);
			// 
			// amazonSearchMI
			// 
			this.amazonSearchMI.Enabled = false;
			this.amazonSearchMI.Index = 4;
			this.amazonSearchMI.Text = "Search Amazon...";
			this.amazonSearchMI.Click += new System.EventHandler(this.amazonSearchMI_Click);
			// 
			// optionsSeparatorMI
			// 
			this.optionsSeparatorMI.Index = 5;
			this.optionsSeparatorMI.Text = "-";
			// 
			// optionsMI
			// 
			this.optionsMI.Index = 6;
			this.optionsMI.Text = "Options...";
			this.optionsMI.Click += new System.EventHandler(this.optionsMI_Click);
			// 
			// updateMI
			// 
			this.updateMI.Index = 7;
			this.updateMI.Text = "Update Available...";
			this.updateMI.Visible = false;
			this.updateMI.Click += new System.EventHandler(this.updateMI_Click);
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 8;
			this.aboutMenuItem.Text = "About...";
			this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
			// 
			// exitSeparatorMI
			// 
			this.exitSeparatorMI.Index = 9;
			this.exitSeparatorMI.Text = "-";
			// 
			// exitMI
			// 
			this.exitMI.Index = 10;
			this.exitMI.Text = "Exit";
			this.exitMI.Click += new System.EventHandler(this.exitMI_Click);
			// 
			// NowPlayingMainWnd
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(16, 101);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NowPlayingMainWnd";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "NowPlaying MainWnd";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.NowPlayingMainWnd_Closing);
			this.Load += new System.EventHandler(this.NowPlayingMainWnd_Load);
		}
		#endregion
		
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{		
			string thisprocessname;
			System.Diagnostics.Process[] p;
			
			//Stop multiple instances loading
			try
			{
				// Single-instance check by process name. The current process is always in the
				// list, so a length above 1 means another copy is already running.
				thisprocessname = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
				p = System.Diagnostics.Process.GetProcessesByName(thisprocessname);
				if (p.Length > 1)
				{
					// No message loop is running yet, so Exit has nothing to stop and the return
					// ends the process.
					System.Windows.Forms.Application.Exit();
					return;
				}
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("A problem has occurred during startup. NotifyTunes will now close.", "NotifyTunes");
				System.Windows.Forms.Application.Exit();
				return;
			}
			
			NowPlayingMainWnd nowPWindow = new NowPlayingMainWnd();
			// The form is never shown, so its Load event would not fire; the handler is invoked by
			// hand to load settings and start scanning.
			nowPWindow.NowPlayingMainWnd_Load(null,null);
		
			// Runs a message loop with no main form. It keeps the timer, the tray icon and the
			// hotkeys alive until Application.Exit is called.
			System.Windows.Forms.Application.Run();
			
			nowPWindow.notifyIcon.Visible = false;
			
			// Application.Run returns only after Application.Exit, normally from exitMI_Click,
			// which has already disconnected; this guard covers other exit paths.
			if (NowPlaying.Instance.IsConnected == true)
			{
				NowPlaying.Instance.disconnectITunes();
			}
		}
		
		
		//This handles the playing of a new track using the UI thread
		private void onPlayEvent_UI(Object track)
		{
			// Receives an object because it is wired as the NowPlaying play delegate; a null track
			// is ignored silently.
			if (track == null)
			{
				return;
			}
			
			TrackInfo ti = (TrackInfo)track;
							
			try
			{
				System.Diagnostics.Trace.WriteLine(ti.Name);
				// Hides any popup already on screen before its fields are overwritten, then shows
				// it again at the end with the new track.
				popupWnd.hideForm();
				popupWnd.Track = ti.Name;
				popupWnd.Artist = ti.Artist;
				popupWnd.Album = ti.Album;
				popupWnd.Year = ti.Year;
				popupWnd.Rating = ti.Rating;
				popupWnd.PlayList = ti.Playlist;
				
				//Only display if it is a file track
				if (ti.Kind == ITTrackKind.ITTrackKindFile)
				{
					// Ratings are shown only for file tracks; every other track kind hides the
					// rating area.
					popupWnd.DisplayRating = true;
				}
				else
				{
					popupWnd.DisplayRating = false;
				}
				
				System.Diagnostics.Trace.Write("Checking artwork... ");
				
				// A null artwork also clears the previous image, so artwork from an earlier track
				// is not left on the popup.
				if (ti.Artwork != null)
				{
					popupWnd.Artwork = ti.Artwork;
					popupWnd.DisplayArtwork = true;
				}
				else
				{
					popupWnd.Artwork = null;
					popupWnd.DisplayArtwork = false;
				}
				
				
				
				
				popupWnd.displayForm();
			}
			catch (Exception ex)
			{
				// Any failure while filling the popup is only traced, so a bad track never stops
				// the UI thread.
				System.Diagnostics.Trace.WriteLine("Delegate-PlayException:" + ex);
			}
		}
		
		private void onQuitEvent_UI()
		{
			System.Diagnostics.Trace.WriteLine("Quitting....");
			// Disconnects first, so IsConnected is false by the time the next scan tick checks it.
			NowPlaying.Instance.disconnectITunes();
			
			popupWnd.hideForm();
			notifyIcon.Icon = notifyImages[INACTIVE_ICON + imageOffset];
			updateContextMenu(true);
			
			// The first scan after a quit waits 20 s. The next tick finds the interval is not
			// SCAN_INTERVAL and resets it to 5 s.
			scanTimer.Interval = RESCAN_INTERVAL;
			scanTimer.Start();
			System.Diagnostics.Trace.WriteLine("Resume scanning");		
		}
		
		private void onAboutToQuitEvent_UI()
		{
			System.Diagnostics.Trace.WriteLine("About to quit....");
			// Unlike onQuitEvent_UI, this does not disconnect. updateContextMenu(true) is what
			// forces the waiting tooltip and the disabled menu while the connection is still
			// nominally open.
			popupWnd.hideForm();
			
			scanTimer.Interval = RESCAN_INTERVAL;
			scanTimer.Start();
			notifyIcon.Icon = notifyImages[INACTIVE_ICON + imageOffset];
			updateContextMenu(true);
		}
		
		
		//Try and re-connect to iTunes
		private void scanTimer_Tick(object sender, System.EventArgs e)
		{		
			//iTunes is connected use timer to flash systray icon
			if (NowPlaying.Instance.IsConnected == true)
			{
				// Reference comparison of Icon objects: the icon flips between slot 0 and slot 1,
				// plus the offset, on each tick while connected.
				if (notifyIcon.Icon == notifyImages[ACTIVE_ICON_1 + imageOffset])
				{
					notifyIcon.Icon = notifyImages[ACTIVE_ICON_2 + imageOffset];
				}
				else
				{
					notifyIcon.Icon = notifyImages[ACTIVE_ICON_1 + imageOffset];
				}
			}
			else
			{
				System.Diagnostics.Trace.WriteLine("Scanning...");
				notifyIcon.Icon = notifyImages[ACTIVE_ICON_1 + imageOffset];
				// Repaints before the scan, which may block while connecting.
				this.Update();
				//Check for itunes and connect
				if (NowPlaying.Instance.isITunesRunning() == true)
				{
					try 
					{
						// The delegates are attached only after connectITunes returns. A connect
						// that throws leaves them unset and the catch block handles it.
						NowPlaying.Instance.connectITunes();
						NowPlaying.Instance.PlayDelegate = new NowPlaying.PlayEventDelegate(onPlayEvent_UI);
						NowPlaying.Instance.QuitDelegate = new NowPlaying.QuitEventDelegate(onQuitEvent_UI);
						NowPlaying.Instance.AboutToQuitDelegate = new NowPlaying.AboutToQuitEventDelegate(onAboutToQuitEvent_UI);
						System.Diagnostics.Trace.WriteLine("iTunes Detected");
					} 
					catch(Exception ex) 
					{
						// there was a problem, display an error box; the scan waits until it is answered
						scanTimer.Stop();
						// The tooltip keeps the earlier state while this box is open. A No answer
						// leaves the app running, so the next tick tries again.
						DialogResult result = MessageBox.Show("An error occurred whilst trying to connect to iTunes. Error message: " + ex.Message + "\nDo you wish to close NotifyTunes?", "NotifyTunes Error", MessageBoxButtons.YesNo);
						// Restarted before acting on the answer; choosing Yes exits the
						// application anyway.
						scanTimer.Start();
						if (result == DialogResult.Yes)
						{
							this.exitMI_Click(null, null);
						}
					}
				}
				else
				{
				    // iTunes is not running, so the waiting icon replaces the active one set
				    // above.
				    notifyIcon.Icon = notifyImages[INACTIVE_ICON + imageOffset];
				}
			
				//Setup timer properly
				if (scanTimer.Interval != SCAN_INTERVAL)
				{
					// Normalises any interval, the 1 s designer value or the 20 s rescan, back to
					// 5 s. It runs only while disconnected.
					scanTimer.Interval = SCAN_INTERVAL;
					scanTimer.Start();
				}
			}
			
			//CheckForUpdate
			if (versionCheck.CheckForUpdates == true)
			{
				bool newver = versionCheck.IsNewVersionAvailable();
				if (newver == true)
				{
					string newverstr = versionCheck.LatestVersion.CurrentVersion.ToString();					
					// Rebuilds the tooltips only when the version changes. For example, with
					// version 2.1 the running tooltip becomes "NotifyTunes (iTunes running) -
					// Update Available: v2.1".
					if (!runningUpdateTooltip.EndsWith(newverstr) )
					{
						//Set Tooltips
						runningUpdateTooltip = RUNNING_TOOLTIP + UPDATE_TOOLTIP + newverstr;
						waitingUpdateTooltip = WAITING_TOOLTIP + UPDATE_TOOLTIP + newverstr;
					}
				}
			}
			
			// Runs on every tick, so the menu state and the icon offset follow connection and
			// playback changes within one interval.
			updateContextMenu(false);
		}
		
		//Override wndproc for top-level window - deal with QUERY_END SESSION message
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_QUERYENDSESSION)
			{
				// Hides the popup and unhooks iTunes while the session is ending. The message still
				// goes to base.WndProc, so the shutdown reply is left to the default handling.
				popupWnd.hideForm();
				NowPlaying.Instance.disconnectITunes();
			}
			else if (m.Msg == WM_HOTKEY)
			{
				// WParam carries the id passed when the hotkey was registered; handleHotKeys
				// matches it against each SystemHotKey.
				handleHotKeys((int)m.WParam);
			}
			
			base.WndProc(ref m);
		}
		
		private void NowPlayingMainWnd_Load(object sender, System.EventArgs e)
		{
			// Order matters: settings must be loaded before updateComponents applies them to the
			// popup and the hotkeys.
			Settings.Instance.loadSettings();
			updateComponents();
			// The popup's handle must exist before it is handed to NowPlaying, which uses it as
			// the context for calling the UI-thread delegates.
			popupWnd.initFormHandle();
			NowPlaying.Instance.InvokeContext = popupWnd;
			
			scanTimer.Interval = SCAN_INTERVAL;
			scanTimer.Start();
			// Scans immediately, instead of waiting the first 5 s, so a running iTunes is picked
			// up at startup.
			scanTimer_Tick(null, null);
			
			updateContextMenu(false);
		}
		
		
		private void exitMI_Click(object sender, System.EventArgs e)
		{
			// Settings are saved before disconnecting, so a failure later in exit does not lose
			// them.
			Settings.Instance.saveSettings();
			NowPlaying.Instance.disconnectITunes();
			try
			{
				// Any failure to delete the cached artwork file is ignored, so exit always reaches
				// Application.Exit.
				System.IO.File.Delete(NowPlaying.Instance.ArtworkPath);
			}
			catch (Exception)
			{
				//Shhh...	
			}
			System.Windows.Forms.Application.Exit();
		}
		
		
		///<summary>
		///Update Notifytunes NotifyIcon ContextMenu
		///</summary>
		private void updateContextMenu(bool forceDisable)
		{			
			//Check for new updates
			if (versionCheck.CheckForUpdates && versionCheck.LatestVersion.CurrentVersion > CURRENTVER)
			{
				//Make sure this menu is enabled
				updateMI.Visible = true;
				
				//Set systray icon tooltip
				if (NowPlaying.Instance.IsConnected && !forceDisable)
				{
					// The text is assigned only when it differs, which avoids resetting the tray
					// tooltip on every timer tick.
					if (string.Compare(notifyIcon.Text, runningUpdateTooltip) != 0)
					{
						notifyIcon.Text = runningUpdateTooltip;
					}
				}
				else
				{
					//Set icon text
					if (string.Compare(notifyIcon.Text, waitingUpdateTooltip) != 0)
					{	
						notifyIcon.Text = waitingUpdateTooltip;
					}
				}
				
				// Switches every icon lookup to the update-available variants; the else branch
				// sets it back to 0.
				imageOffset = UPGRADE_OFFSET;
			}
			else
			{
				if (NowPlaying.Instance.IsConnected && !forceDisable)
				{
					if (string.Compare(notifyIcon.Text, RUNNING_TOOLTIP) != 0)
					{
						notifyIcon.Text = RUNNING_TOOLTIP;
					}
				}
				else
				{
					//Set icon text
					if (string.Compare(notifyIcon.Text, WAITING_TOOLTIP) != 0)
					{	
						notifyIcon.Text = WAITING_TOOLTIP;
					}
				}
				
				//Revert to inactive icon when no update available
				imageOffset = 0;
				updateMI.Visible = false;
			}	
			
			//if iTunes is playing
			bool playing = NowPlaying.Instance.isITunesPlaying();
			// isITunesPlaying is still queried above, but forceDisable overrides its result. This
			// is needed during quit, when iTunes may still report playing.
			if (forceDisable)
			{
				System.Diagnostics.Trace.WriteLine("Force Disable");
				playing = false;
			}
			
			// All playback actions share one flag, so they are enabled and disabled together.
			playControlsMI.Enabled = playing;
			nowPlayingMI.Enabled = playing;
			addToPlaylistMI.Enabled = playing;
			nextTrackMI.Enabled = playing;
			prevTrackMI.Enabled = playing;
			playPauseMI.Enabled = playing;
			amazonSearchMI.Enabled = playing; 
		}
		
		private void updateComponents()
		{
			// Copies settings into the live components; both Load and the Options dialog call this
			// after settings change.
			popupWnd.DisplayTimeSeconds = Settings.Instance.DisplayTime;
			NowPlaying.Instance.TrackChangeOnly = Settings.Instance.TrackChangeOnly;
			
			// Stored location codes: 0, 1, 2 and 4 map directly. Any other value, including 3,
			// falls to the default, BottomRight.
			switch (Settings.Instance.ScreenLocation)
			{
				case 0: popupWnd.DisplayLocation = NotificationPopupWnd.NotifyLocation.TopLeft;
				        break;
				case 1: popupWnd.DisplayLocation = NotificationPopupWnd.NotifyLocation.TopRight;
				        break;
				case 2: popupWnd.DisplayLocation = NotificationPopupWnd.NotifyLocation.Centre;
				        break;
				default: popupWnd.DisplayLocation = NotificationPopupWnd.NotifyLocation.BottomRight;
				        break;
				case 4: popupWnd.DisplayLocation = NotificationPopupWnd.NotifyLocation.BottomLeft;
				        break;
			}
			
			popupWnd.hideForm();
			
			// An EffectType of 0 or below selects the fade. The slide takes the location chosen
			// just above, so it must come after the switch.
			if (Settings.Instance.EffectType < 1)
			{
				popupWnd.Effect = new FadeEffect();
			}else
			{
				popupWnd.Effect = new SlideEffect(popupWnd.DisplayLocation);
			}
			
			if (Settings.Instance.ActivateHotKeys)
			{
				// Registers each hotkey with its stored key and modifier; the casts reinterpret
				// integers saved in Settings.
				playHK.createHotKey((Keys)Settings.Instance.PlayListHKKey, (SystemHotKey.KeyModifiers)Settings.Instance.PlayListHKMod);
				nextHK.createHotKey((Keys)Settings.Instance.NextHKKey, (SystemHotKey.KeyModifiers)Settings.Instance.NextHKMod);
				prevHK.createHotKey((Keys)Settings.Instance.PrevHKKey, (SystemHotKey.KeyModifiers)Settings.Instance.PrevHKMod);
				searchHK.createHotKey((Keys)Settings.Instance.SearchHKKey, (SystemHotKey.KeyModifiers)Settings.Instance.SearchHKMod);
				playPauseHK.createHotKey((Keys)Settings.Instance.PPHKKey, (SystemHotKey.KeyModifiers)Settings.Instance.PPHKMod);
			}else
			{
				//Remove Existing hk's	
				playHK.HKKey = (Keys)Settings.Instance.PlayListHKKey;
				// The stored combination is still copied in while removing, so the hotkey objects
				// always carry the saved keys. The Options dialog reads those back.
				playHK.Modifiers = Settings.Instance.PlayListHKMod;
				playHK.removeHotKey();
				
				nextHK.HKKey = (Keys)Settings.Instance.NextHKKey;
				nextHK.Modifiers = Settings.Instance.NextHKMod;
				nextHK.removeHotKey();
				
				prevHK.HKKey = (Keys)Settings.Instance.PrevHKKey;
				prevHK.Modifiers = Settings.Instance.PrevHKMod;
				prevHK.removeHotKey();
				
				searchHK.HKKey = (Keys)Settings.Instance.SearchHKKey;
				searchHK.Modifiers = Settings.Instance.SearchHKMod;
				searchHK.removeHotKey();
				
				playPauseHK.HKKey = (Keys)Settings.Instance.PPHKKey;
				playPauseHK.Modifiers = Settings.Instance.PPHKMod;
				playPauseHK.removeHotKey();
			}
		}
		
		/// <summary>
		/// Used for both tray double-click and the Now Playing menu item. It re-shows the popup
		/// with fresh track info, but only when connected and a current track exists.
		/// </summary>
		private void notifyIcon_Click(object sender, System.EventArgs e)
		{
			//if it is not connected then do nothing
			if (NowPlaying.Instance.IsConnected == false)
			{
				return;
			}
			
			//if there is no track then do nothing.
			if (NowPlaying.Instance.CurrentTrack == null)
			{
				return;
			}
			
			//otherwise show the window
			onPlayEvent_UI(NowPlaying.Instance.getTrackInfo());
		}
		
		
		private void aboutMenuItem_Click(object sender, System.EventArgs e)
		{
			About aboutbox = new About();
			if (NowPlaying.Instance.IsConnected == true)
			{
				// The iTunes version is filled in only while connected; otherwise the About box
				// gets no version.
				aboutbox.iTunesVersion = NowPlaying.Instance.ITunes.Version;
			}
			aboutbox.ShowDialog();
		}
		
		private void optionsMI_Click(object sender, System.EventArgs e)
		{
			// The dialog is filled from Settings and the version checker, and the results are
			// written back only on OK.
			NPOptionsDlg opts = new NPOptionsDlg();
			opts.DisplayLocation = (ScreenLocation)Settings.Instance.ScreenLocation;
			opts.DisplayTime = Settings.Instance.DisplayTime;
			opts.DisplayTrackChangeOnly = Settings.Instance.TrackChangeOnly;
			opts.SlideEffect = (Settings.Instance.EffectType > 0 ? true : false );
			opts.CheckForUpdates = versionCheck.CheckForUpdates;
			opts.CheckingInterval = versionCheck.Interval;
			opts.NewVersionInfo = versionCheck.LatestVersion;
			opts.LastChecked = versionCheck.LastChecked;
			opts.SearchSelectionIndex = Settings.Instance.SearchSite;
			
			if (versionCheck.LatestVersion.CurrentVersion > CURRENTVER)
			{
				opts.NewVersionAvailable = true;		
			}else
			{
				opts.NewVersionAvailable = false;	
			}
			
			//Remove Existing hk's
			playHK.removeHotKey();
			// Every hotkey is unregistered while the dialog is open, and the hotkey objects
			// themselves are passed in, so the dialog edits their key and modifiers directly.
			nextHK.removeHotKey();
			prevHK.removeHotKey();
			searchHK.removeHotKey();
			playPauseHK.removeHotKey();
			
			opts.PlayPauseHotKey = playPauseHK;
			opts.NextHotKey = nextHK;
			opts.PreviousHotKey = prevHK;
			opts.SearchHotKey = searchHK;
			opts.PlayHotKey = playHK;
			
			//Hotkey Settings
			opts.ActivateHotKeys = Settings.Instance.ActivateHotKeys;
			opts.DisplayConfirmation = Settings.Instance.DisplayConfirmation;
			
			// Modal, so the timer's ticks still run during the dialog while the rest of this
			// method waits.
			DialogResult res = opts.ShowDialog();
			
			if (res == DialogResult.OK)
			{
				Settings.Instance.ScreenLocation = (int)opts.DisplayLocation;
				Settings.Instance.DisplayTime = opts.DisplayTime;
				Settings.Instance.TrackChangeOnly = opts.DisplayTrackChangeOnly;
				Settings.Instance.EffectType = (opts.SlideEffect ? 1 : 0);
				
				Settings.Instance.ActivateHotKeys = opts.ActivateHotKeys;
				// Reads the combinations back from the hotkey objects the dialog edited, not from
				// dialog properties.
				Settings.Instance.PlayListHKKey = (int)playHK.HKKey;
				Settings.Instance.PlayListHKMod = playHK.Modifiers;
				
				Settings.Instance.NextHKKey = (int)nextHK.HKKey;
				Settings.Instance.NextHKMod = nextHK.Modifiers;
					
				Settings.Instance.PrevHKKey = (int)prevHK.HKKey;
				Settings.Instance.PrevHKMod = prevHK.Modifiers;
					
				Settings.Instance.SearchHKKey = (int)searchHK.HKKey;
				Settings.Instance.SearchHKMod = searchHK.Modifiers;
					
				Settings.Instance.PPHKKey = (int)playPauseHK.HKKey;
				Settings.Instance.PPHKMod = playPauseHK.Modifiers;
					
				Settings.Instance.SearchSite = opts.SearchSelectionIndex;
				
				Settings.Instance.DisplayConfirmation = opts.DisplayConfirmation;
				
				if (Settings.Instance.ActivateHotKeys == false)
				{
					playHK.removeHotKey();
					nextHK.removeHotKey();
					prevHK.removeHotKey();
					searchHK.removeHotKey();
					playPauseHK.removeHotKey();
				}
				
				Settings.Instance.saveSettings();
				
				versionCheck.CheckForUpdates = opts.CheckForUpdates;
				versionCheck.Interval = opts.CheckingInterval;
			}
			
			// Runs on both OK and Cancel. On Cancel, Settings are unchanged, so the hotkeys are
			// re-registered with their previous stored combinations.
			updateComponents();
			updateContextMenu(false);
		}
		
		private void NowPlayingMainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine("Closing");
			// Closing is not cancelled here; closing the form routes through the normal exit path.
			exitMI_Click(sender, null);
		}
		
		private void updateMI_Click(object sender, System.EventArgs e)
		{
			//If updates are not being checked, disable notification
			if (versionCheck.CheckForUpdates == false)
			{
				// With update checks turned off, the item hides itself instead of opening the
				// download location.
				updateMI.Visible = false;
				return;
			}
			
			try
			{
				// Opens the URL through the shell's default handler; any failure shows the URL in
				// a message box.
				System.Diagnostics.Process.Start(versionCheck.LatestVersion.LocationURL);
			}catch(Exception)
			{
				System.Windows.Forms.MessageBox.Show("Unable to open the specified URL - (" + 
				                                     versionCheck.LatestVersion.LocationURL + ")",
				                                     "NotifyTunes");
			}
		}
		
		private void addToPlaylistMI_Click(object sender, System.EventArgs e)
		{
			// A confirmation appears only when the action reports success and confirmations are
			// enabled; a failed action shows nothing.
			if (NowPlaying.Instance.addCurrentTrackToPlaylist("NotifyTunes Playlist") == true &&
				Settings.Instance.DisplayConfirmation == true)
			{
				hkMessageForm.updateDisplayMessage("Added to playlist");
			}
		}
		
		private void nextTrackMI_Click(object sender, System.EventArgs e)
		{
			// Shared by the menu item and the next-track hotkey, which call it with null
			// arguments.
			if (NowPlaying.Instance.playNextTrack() == true && 
				Settings.Instance.DisplayConfirmation == true)
			{
				hkMessageForm.updateDisplayMessage("Next track");
			}
		}
		
		private void prevTrackMI_Click(object sender, System.EventArgs e)
		{
			if (NowPlaying.Instance.playPreviousTrack() == true &&
				Settings.Instance.DisplayConfirmation == true)
			{
				hkMessageForm.updateDisplayMessage("Previous track");
			}
		}
		
		/// <summary>
		/// Called from WndProc for WM_HOTKEY. It ignores every hotkey while hotkeys are disabled in
		/// settings or iTunes is disconnected.
		/// </summary>
		private void handleHotKeys(int id)
		{
			//if hotkeys disabled, then do nothing.
			if (Settings.Instance.ActivateHotKeys == false || NowPlaying.Instance.IsConnected == false)
			{
				return;
			}
			
			// The first matching id wins, and an id that matches none of the five hotkeys is
			// ignored.
			if (id == this.playHK.HotKeyId)
			{
				addToPlaylistMI_Click(null, null);
				return;
			}else if (id == this.nextHK.HotKeyId)
			{
				nextTrackMI_Click(null, null);
				return;
			}else if (id == this.prevHK.HotKeyId)
			{
				prevTrackMI_Click(null, null);
				return;
			}else if (id == this.searchHK.HotKeyId)
			{
				amazonSearchMI_Click(null, null);
				return;
			}else if (id == this.playPauseHK.HotKeyId)
			{
				playPauseMI_Click(null, null);
			}
		}
		
		/// <summary>
		/// Exposes the search to code outside this class; it behaves like the menu item.
		/// </summary>
		public void fireAmazonSearch()
		{
			amazonSearchMI_Click(null, null);
		}
		
		private void amazonSearchMI_Click(object sender, System.EventArgs e)
		{
			//Search Amazon about artist 
			TrackInfo ti = NowPlaying.Instance.CurrentTrack;
			// The messages for a missing track or artist are shown even when confirmations are
			// off; only the success message respects that setting.
			if (ti == null)
			{
				hkMessageForm.updateDisplayMessage("Unable to search\nNo track playing");
				return;
			}
			
			if (ti.Artist == null || ti.Artist.Length == 0)
			{
				hkMessageForm.updateDisplayMessage("Unable to search\nNo Artist");
				return;
			}
			
			// The stored SearchSite integer is cast straight to the search-country enum, so it
			// must hold a valid member value.
			MIVITRA.Utilities.BrowserStart.SearchArtist(ti.Artist, (BrowserStart.SearchCountry)Settings.Instance.SearchSite);
			if (Settings.Instance.DisplayConfirmation == true)
			{
				hkMessageForm.updateDisplayMessage("Searching...");
			}
		}
		
		private void playPauseMI_Click(object sender, System.EventArgs e)
		{
			// Sends the play/pause toggle and shows a confirmation only on success with
			// confirmations enabled, like the other playback actions.
			if (NowPlaying.Instance.togglePlayPause() == true &&
				Settings.Instance.DisplayConfirmation == true)
			{
				hkMessageForm.updateDisplayMessage("Play/Pause");
			}
		}
		
	}
}
