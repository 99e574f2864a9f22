/*
 * A modal options dialog that holds settings for the track popup, shortcut keys, the Amazon search
 * site and update checks. Callers push values in through the properties, show the form, and read
 * them back after OK. Most settings live only in the state of the controls. The popup location is
 * also kept in screenLocation, which is rebuilt from the location combo's text whenever that
 * selection changes. Shortcut edits go through HotKeyDialog, and the version details are redrawn
 * whenever either version setter runs.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using MIVITRA.Utilities;
using Solrenex.Utilities;

namespace tnpApp {
	/// <summary>
	/// Options dialog for the tray popup, shortcut keys, Amazon search site and update checks.
	/// Callers set the properties before showing it and read them back after OK.
	/// </summary>
	public class NPOptionsDlg : System.Windows.Forms.Form {
		#region UI Elements
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage displayTP;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox pauseDisplayCheck;
		private System.Windows.Forms.TabPage updatesTP;
		private System.Windows.Forms.CheckBox updatesCheckBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox intervalCombo;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox notesTextBox;
		private System.Windows.Forms.LinkLabel websiteLink;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Starts false in the constructor, so version details stay hidden until a caller sets it
		/// together with non-empty version info.
		/// </summary>
		private bool newVersionAvailable;
		private System.Windows.Forms.Label versionLbl;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label lastCheckLabel;
		private System.Windows.Forms.NumericUpDown displayTimeSpinner;
		private System.Windows.Forms.ComboBox displayLocationCombo;
		private System.Windows.Forms.ComboBox displayEffectCombo;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Stays null until NewVersionInfo is set. Both updateVersionDisplay and the link handler
		/// check for null before reading it.
		/// </summary>
		private Solrenex.Utilities.VersionInformation newVersionInfo;
		private TabPage hotkeyTP;
		private CheckBox activateCheck;
		/// <summary>
		/// DisplayLocation returns this field, not the combo. The constructor sets BottomRight and
		/// the combo starts with nothing selected, so the getter returns BottomRight until a
		/// location is set or picked.
		/// </summary>
		private GalveNex.ScreenLocation screenLocation;
		protected SystemHotKey play;
		protected SystemHotKey prev;
		protected SystemHotKey next;
		protected SystemHotKey search;
		protected SystemHotKey playPause;
		private CheckBox displayConfirmBox;
		private ListBox shortcutList;
		private Button editShortcutBtn;
		private TabPage searchTP;
		private Label label4;
		private Label label5;
		private Label label11;
		private Label label12;
		private ComboBox amazonSiteCombo;
		private GroupBox shortcutGroup;
		#endregion
		
		#region Constructors
		/// <summary>
		/// InitializeComponent must run first because it creates the combos that are filled below.
		/// </summary>
		public NPOptionsDlg() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// fill in the interval combo with options
			intervalCombo.Items.Add( VersionChecker.CheckInterval.Daily );
			intervalCombo.Items.Add( VersionChecker.CheckInterval.Weekly );
			intervalCombo.Items.Add( VersionChecker.CheckInterval.Monthly );
			// default to weekkly
			intervalCombo.SelectedItem = VersionChecker.CheckInterval.Weekly;

			newVersionAvailable = false;
			screenLocation = GalveNex.ScreenLocation.BottomRight;

			// No site is preselected, so SearchSelectionIndex returns -1 until a caller sets a
			// valid index or the user picks one.
			amazonSiteCombo.Items.Add( "Amazon.co.uk (United Kingdom)" );
			amazonSiteCombo.Items.Add( "Amazon.com (USA)" );
			amazonSiteCombo.Items.Add( "Amazon.ca (Canada)" );
		}
		#endregion

		#region Dispose code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The components container owns the tooltip. It is released only on an explicit
			// Dispose and not during finalization.
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region UI initialization
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NPOptionsDlg));
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pauseDisplayCheck = new System.Windows.Forms.CheckBox();
			this.updatesCheckBox = new System.Windows.Forms.CheckBox();
			this.intervalCombo = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.versionLbl = new System.Windows.Forms.Label();
			this.websiteLink = new System.Windows.Forms.LinkLabel();
			this.notesTextBox = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.activateCheck = new System.Windows.Forms.CheckBox();
			this.editShortcutBtn = new System.Windows.Forms.Button();
			this.displayConfirmBox = new System.Windows.Forms.CheckBox();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.okBtn = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.displayTP = new System.Windows.Forms.TabPage();
			this.label3 = new System.Windows.Forms.Label();
			this.displayEffectCombo = new System.Windows.Forms.ComboBox();
			this.displayLocationCombo = new System.Windows.Forms.ComboBox();
			this.displayTimeSpinner = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.hotkeyTP = new System.Windows.Forms.TabPage();
			this.shortcutGroup = new System.Windows.Forms.GroupBox();
			this.shortcutList = new System.Windows.Forms.ListBox();
			this.updatesTP = new System.Windows.Forms.TabPage();
			this.lastCheckLabel = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.searchTP = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.amazonSiteCombo = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.displayTP.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.displayTimeSpinner)).BeginInit();
			this.hotkeyTP.SuspendLayout();
			this.shortcutGroup.SuspendLayout();
			this.updatesTP.SuspendLayout();
			this.searchTP.SuspendLayout();
			this.SuspendLayout();
			// 
			// pauseDisplayCheck
			// 
			this.pauseDisplayCheck.Location = new System.Drawing.Point(16, 24);
			this.pauseDisplayCheck.Name = "pauseDisplayCheck";
			this.pauseDisplayCheck.Size = new System.Drawing.Size(288, 40);
			this.pauseDisplayCheck.TabIndex = 13;
			this.pauseDisplayCheck.Text = "Display only when current track information changes.";
			this.toolTip1.SetToolTip(this.pauseDisplayCheck, "When checked, this option will ignore iTunes pause/unpause events.");
			// 
			// updatesCheckBox
			// 
			this.updatesCheckBox.Checked = true;
			this.updatesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.updatesCheckBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.updatesCheckBox.Location = new System.Drawing.Point(16, 13);
			this.updatesCheckBox.Name = "updatesCheckBox";
			this.updatesCheckBox.Size = new System.Drawing.Size(132, 20);
			this.updatesCheckBox.TabIndex = 0;
			this.updatesCheckBox.Text = "Check for updates...";
			this.toolTip1.SetToolTip(this.updatesCheckBox, "Controls whether Notifytunes will periodically check for new versions.");
			this.updatesCheckBox.CheckedChanged += new System.EventHandler(this.updatesCheckBox_CheckedChanged);
			// 
			// intervalCombo
			// 
			this.intervalCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.intervalCombo.Location = new System.Drawing.Point(176, 12);
			this.intervalCombo.Name = "intervalCombo";
			this.intervalCombo.Size = new System.Drawing.Size(121, 21);
			this.intervalCombo.TabIndex = 2;
			this.toolTip1.SetToolTip(this.intervalCombo, "Select the checking frequency from the list.");
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.versionLbl);
			this.groupBox1.Controls.Add(this.websiteLink);
			this.groupBox1.Controls.Add(this.notesTextBox);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Location = new System.Drawing.Point(12, 128);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(288, 108);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Latest Version Information";
			this.toolTip1.SetToolTip(this.groupBox1, "Displays the latests version information as retrieved from the website.");
			// 
			// versionLbl
			// 
			this.versionLbl.AutoSize = true;
			this.versionLbl.Location = new System.Drawing.Point(60, 20);
			this.versionLbl.Name = "versionLbl";
			this.versionLbl.Size = new System.Drawing.Size(0, 16);
			this.versionLbl.TabIndex = 6;
			this.versionLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// websiteLink
			// 
			this.websiteLink.AutoSize = true;
			this.websiteLink.Enabled = false;
			this.websiteLink.Location = new System.Drawing.Point(204, 20);
			this.websiteLink.Name = "websiteLink";
			this.websiteLink.Size = new System.Drawing.Size(73, 16);
			this.websiteLink.TabIndex = 5;
			this.websiteLink.TabStop = true;
			this.websiteLink.Text = "Go to website";
			this.websiteLink.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.toolTip1.SetToolTip(this.websiteLink, "This link takes you to the web page for the latest version.");
			this.websiteLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.websiteLink_LinkClicked);
			// 
			// notesTextBox
			// 
			this.notesTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.notesTextBox.Location = new System.Drawing.Point(60, 40);
			this.notesTextBox.Multiline = true;
			this.notesTextBox.Name = "notesTextBox";
			this.notesTextBox.ReadOnly = true;
			this.notesTextBox.Size = new System.Drawing.Size(220, 60);
			this.notesTextBox.TabIndex = 3;
			this.notesTextBox.Text = "";
			this.toolTip1.SetToolTip(this.notesTextBox, "Displays any notes associated with new version. ");
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(16, 40);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(37, 16);
			this.label9.TabIndex = 2;
			this.label9.Text = "Notes:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(8, 20);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(46, 16);
			this.label8.TabIndex = 0;
			this.label8.Text = "Version:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// activateCheck
			// 
			this.activateCheck.Location = new System.Drawing.Point(16, 18);
			this.activateCheck.Name = "activateCheck";
			this.activateCheck.Size = new System.Drawing.Size(136, 24);
			this.activateCheck.TabIndex = 0;
			this.activateCheck.Text = "Activate shortcut keys";
			this.toolTip1.SetToolTip(this.activateCheck, "Allow the shortcuts below to control iTunes.");
			this.activateCheck.CheckedChanged += new System.EventHandler(this.activateCheck_CheckedChanged);
			// 
			// editShortcutBtn
			// 
			this.editShortcutBtn.Enabled = false;
			this.editShortcutBtn.Location = new System.Drawing.Point(184, 176);
			this.editShortcutBtn.Name = "editShortcutBtn";
			this.editShortcutBtn.Size = new System.Drawing.Size(88, 23);
			this.editShortcutBtn.TabIndex = 8;
			this.editShortcutBtn.Text = "Edit Shortcut";
			this.toolTip1.SetToolTip(this.editShortcutBtn, "Edit the selected shortcut.");
			this.editShortcutBtn.Click += new System.EventHandler(this.editBtn_Click);
			// 
			// displayConfirmBox
			// 
			this.displayConfirmBox.Location = new System.Drawing.Point(16, 16);
			this.displayConfirmBox.Name = "displayConfirmBox";
			this.displayConfirmBox.Size = new System.Drawing.Size(176, 32);
			this.displayConfirmBox.TabIndex = 6;
			this.displayConfirmBox.Text = "Display confirmation message";
			this.toolTip1.SetToolTip(this.displayConfirmBox, "Display a confirmation when a shortcut action is performed successfully.");
			// 
			// cancelBtn
			// 
			this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(240, 299);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.TabIndex = 13;
			this.cancelBtn.Text = "Cancel";
			// 
			// okBtn
			// 
			this.okBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okBtn.Location = new System.Drawing.Point(156, 299);
			this.okBtn.Name = "okBtn";
			this.okBtn.TabIndex = 12;
			this.okBtn.Text = "OK";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.displayTP);
			this.tabControl1.Controls.Add(this.hotkeyTP);
			this.tabControl1.Controls.Add(this.searchTP);
			this.tabControl1.Controls.Add(this.updatesTP);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(316, 280);
			this.tabControl1.TabIndex = 14;
			// 
			// displayTP
			// 
			this.displayTP.Controls.Add(this.label3);
			this.displayTP.Controls.Add(this.displayEffectCombo);
			this.displayTP.Controls.Add(this.displayLocationCombo);
			this.displayTP.Controls.Add(this.displayTimeSpinner);
			this.displayTP.Controls.Add(this.label6);
			this.displayTP.Controls.Add(this.label2);
			this.displayTP.Controls.Add(this.label1);
			this.displayTP.Controls.Add(this.pauseDisplayCheck);
			this.displayTP.Location = new System.Drawing.Point(4, 22);
			this.displayTP.Name = "displayTP";
			this.displayTP.Size = new System.Drawing.Size(308, 254);
			this.displayTP.TabIndex = 0;
			this.displayTP.Text = "Display";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(184, 160);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(46, 16);
			this.label3.TabIndex = 21;
			this.label3.Text = "seconds";
			// 
			// displayEffectCombo
			// 
			this.displayEffectCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.displayEffectCombo.Items.AddRange(new object[] {
            "Fade",
            "Slide"});
			this.displayEffectCombo.Location = new System.Drawing.Point(168, 112);
			this.displayEffectCombo.Name = "displayEffectCombo";
			this.displayEffectCombo.Size = new System.Drawing.Size(128, 21);
			this.displayEffectCombo.TabIndex = 20;
			// 
			// displayLocationCombo
			// 
			this.displayLocationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.displayLocationCombo.Items.AddRange(new object[] {
            "Top Left",
            "Top Right",
            "Centre",
            "Bottom Right",
            "Bottom Left"});
			this.displayLocationCombo.Location = new System.Drawing.Point(24, 112);
			this.displayLocationCombo.Name = "displayLocationCombo";
			this.displayLocationCombo.Size = new System.Drawing.Size(120, 21);
			this.displayLocationCombo.TabIndex = 19;
			this.displayLocationCombo.SelectedIndexChanged += new System.EventHandler(this.displayLocationCombo_SelectedIndexChanged);
			// 
			// displayTimeSpinner
			// 
			this.displayTimeSpinner.Location = new System.Drawing.Point(120, 160);
			this.displayTimeSpinner.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
			this.displayTimeSpinner.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.displayTimeSpinner.Name = "displayTimeSpinner";
			this.displayTimeSpinner.Size = new System.Drawing.Size(56, 20);
			this.displayTimeSpinner.TabIndex = 18;
			this.displayTimeSpinner.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(160, 88);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(75, 16);
			this.label6.TabIndex = 14;
			this.label6.Text = "Display effect:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 160);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(92, 16);
			this.label2.TabIndex = 17;
			this.label2.Text = "Display popup for";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(82, 16);
			this.label1.TabIndex = 11;
			this.label1.Text = "Popup location:";
			// 
			// hotkeyTP
			// 
			this.hotkeyTP.Controls.Add(this.activateCheck);
			this.hotkeyTP.Controls.Add(this.shortcutGroup);
			this.hotkeyTP.Location = new System.Drawing.Point(4, 22);
			this.hotkeyTP.Name = "hotkeyTP";
			this.hotkeyTP.Size = new System.Drawing.Size(308, 254);
			this.hotkeyTP.TabIndex = 2;
			this.hotkeyTP.Text = "Shortcuts";
			// 
			// shortcutGroup
			// 
			this.shortcutGroup.Controls.Add(this.shortcutList);
			this.shortcutGroup.Controls.Add(this.editShortcutBtn);
			this.shortcutGroup.Controls.Add(this.displayConfirmBox);
			this.shortcutGroup.Location = new System.Drawing.Point(8, 24);
			this.shortcutGroup.Name = "shortcutGroup";
			this.shortcutGroup.Size = new System.Drawing.Size(292, 208);
			this.shortcutGroup.TabIndex = 9;
			this.shortcutGroup.TabStop = false;
			// 
			// shortcutList
			// 
			this.shortcutList.Location = new System.Drawing.Point(16, 56);
			this.shortcutList.Name = "shortcutList";
			this.shortcutList.Size = new System.Drawing.Size(256, 108);
			this.shortcutList.TabIndex = 7;
			this.shortcutList.DoubleClick += new System.EventHandler(this.editBtn_Click);
			this.shortcutList.SelectedIndexChanged += new System.EventHandler(this.shortcutList_SelectedIndexChanged);
			// 
			// updatesTP
			// 
			this.updatesTP.Controls.Add(this.lastCheckLabel);
			this.updatesTP.Controls.Add(this.label10);
			this.updatesTP.Controls.Add(this.groupBox1);
			this.updatesTP.Controls.Add(this.intervalCombo);
			this.updatesTP.Controls.Add(this.label7);
			this.updatesTP.Controls.Add(this.updatesCheckBox);
			this.updatesTP.Location = new System.Drawing.Point(4, 22);
			this.updatesTP.Name = "updatesTP";
			this.updatesTP.Size = new System.Drawing.Size(308, 254);
			this.updatesTP.TabIndex = 1;
			this.updatesTP.Text = "Updates";
			// 
			// lastCheckLabel
			// 
			this.lastCheckLabel.AutoSize = true;
			this.lastCheckLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lastCheckLabel.Location = new System.Drawing.Point(100, 40);
			this.lastCheckLabel.Name = "lastCheckLabel";
			this.lastCheckLabel.Size = new System.Drawing.Size(28, 14);
			this.lastCheckLabel.TabIndex = 5;
			this.lastCheckLabel.Text = "Never";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label10.Location = new System.Drawing.Point(36, 40);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(61, 14);
			this.label10.TabIndex = 4;
			this.label10.Text = "Last checked:";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(12, 68);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(288, 44);
			this.label7.TabIndex = 1;
			this.label7.Text = "The ELNERA Software website will be checked for updates at the specified interval. N" +
				"o personally identifiable information is sent to the website as part of this pro" +
				"cess.";
			this.label7.UseMnemonic = false;
			// 
			// searchTP
			// 
			this.searchTP.Controls.Add(this.amazonSiteCombo);
			this.searchTP.Controls.Add(this.label12);
			this.searchTP.Controls.Add(this.label11);
			this.searchTP.Controls.Add(this.label5);
			this.searchTP.Controls.Add(this.label4);
			this.searchTP.Location = new System.Drawing.Point(4, 22);
			this.searchTP.Name = "searchTP";
			this.searchTP.Size = new System.Drawing.Size(308, 254);
			this.searchTP.TabIndex = 3;
			this.searchTP.Text = "Search";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(280, 40);
			this.label4.TabIndex = 0;
			this.label4.Text = "The \'Search Amazon\' menu item and shortcut will open a browser window and disp" +
				"lay search results from Amazon.";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(280, 36);
			this.label5.TabIndex = 1;
			this.label5.Text = "The search is based on the currently playing Artist (as stored in the iTunes trac" +
				"k information).";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(16, 108);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(280, 32);
			this.label11.TabIndex = 2;
			this.label11.Text = "Please select which Amazon site should be used as the default.";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(24, 172);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(72, 23);
			this.label12.TabIndex = 3;
			this.label12.Text = "Default site:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// amazonSiteCombo
			// 
			this.amazonSiteCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.amazonSiteCombo.Location = new System.Drawing.Point(96, 172);
			this.amazonSiteCombo.Name = "amazonSiteCombo";
			this.amazonSiteCombo.Size = new System.Drawing.Size(188, 21);
			this.amazonSiteCombo.TabIndex = 4;
			// 
			// NPOptionsDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(330, 335);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.cancelBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NPOptionsDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NotifyTunes - Options";
			this.Load += new System.EventHandler(this.NPOptionsDlg_Load);
			this.groupBox1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.displayTP.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.displayTimeSpinner)).EndInit();
			this.hotkeyTP.ResumeLayout(false);
			this.shortcutGroup.ResumeLayout(false);
			this.updatesTP.ResumeLayout(false);
			this.searchTP.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
		
		#region Public Properties
		public bool DisplayConfirmation {
			get {
				return displayConfirmBox.Checked;
			}
			set {
				displayConfirmBox.Checked = value;
			}
		}

		public bool ActivateHotKeys {
			get {
				return activateCheck.Checked;
			}
			// CheckedChanged fires only when the value changes, so the group is updated directly
			// as well.
			set {
				activateCheck.Checked = value;
				updateHotKeyUI( value );
			}
		}

		/// <summary>
		/// Each set appends to the list, so the order in which the five keys are set is the order
		/// shown.
		/// </summary>
		public SystemHotKey PlayHotKey {
			set {
				play = value;
				// The list shows each entry's ToString text. Setting the same property twice adds
				// a second entry.
				shortcutList.Items.Add( play );
			}
		}

		public SystemHotKey PreviousHotKey {
			set {
				prev = value;
				shortcutList.Items.Add( prev );
			}
		}

		public SystemHotKey NextHotKey {
			set {
				next = value;
				shortcutList.Items.Add( next );
			}
		}

		public SystemHotKey PlayPauseHotKey {
			set {
				playPause = value;
				shortcutList.Items.Add( playPause );
			}
		}

		public SystemHotKey SearchHotKey {
			set {
				search = value;
				shortcutList.Items.Add( search );
			}
		}

		public bool DisplayTrackChangeOnly {
			get {
				return pauseDisplayCheck.Checked;
			}

			set {
				pauseDisplayCheck.Checked = value;
			}
		}

		public GalveNex.ScreenLocation DisplayLocation {
			get {
				return screenLocation;
			}
			
			// Only the combo text is set here. Its SelectedIndexChanged handler then derives
			// screenLocation again from that text and, for Centre, forces Fade. The strings must
			// match the combo items exactly.
			set {
				// The field is stored first, so it holds the value even when the combo already
				// shows that item and no SelectedIndexChanged fires.
				screenLocation = value;
				if( screenLocation == GalveNex.ScreenLocation.TopLeft ) 
					displayLocationCombo.SelectedItem = "Top Left";
				if( screenLocation == GalveNex.ScreenLocation.TopRight ) 
					displayLocationCombo.SelectedItem = "Top Right";
				if( screenLocation == GalveNex.ScreenLocation.Centre ) 
					displayLocationCombo.SelectedItem = "Centre";
				if( screenLocation == GalveNex.ScreenLocation.BottomRight )
					displayLocationCombo.SelectedItem = "Bottom Right";
				if( screenLocation == GalveNex.ScreenLocation.BottomLeft )
					displayLocationCombo.SelectedItem = "Bottom Left";
			}
		}

		/// <summary>
		/// The spinner allows 1 to 120 seconds with no decimals. A value outside that range throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int DisplayTime {
			get {
				// Value is a decimal, and the spinner has no decimal places, so the cast loses
				// nothing. For example, 5 gives 5.
				return (int)displayTimeSpinner.Value;
			}

			set {
				displayTimeSpinner.Value = value;
			}
		}

		public bool SlideEffect {
			get {
				// This reads ToString on the selected item, so an effect must be chosen first. The
				// effect can be set through SlideEffect or by selecting Centre, which forces Fade.
				if( displayEffectCombo.SelectedItem.ToString() == "Slide" )
					return true;
				return false;
			}
			
			set {
				// Selecting by string relies on "Fade" and "Slide" being the exact items added in
				// InitializeComponent.
				if( value )
					displayEffectCombo.SelectedItem = "Slide";
				else
					displayEffectCombo.SelectedItem = "Fade";
			}
		}
		
		public bool CheckForUpdates {
			get {
				return updatesCheckBox.Checked;
			}

			// The explicit Enabled covers the case where Checked already equals value and no
			// CheckedChanged fires. The checkbox starts checked.
			set {
				updatesCheckBox.Checked = value;
				intervalCombo.Enabled = value;
			}
		}
	
		/// <summary>
		/// The items are the CheckInterval values added in the constructor, so the cast holds
		/// whenever an item is selected.
		/// </summary>
		public VersionChecker.CheckInterval CheckingInterval {
			get {
				return (VersionChecker.CheckInterval)intervalCombo.SelectedItem;
			}

			set {
				intervalCombo.SelectedItem = value;
			}
		}

		public bool NewVersionAvailable {
			set {
				newVersionAvailable = value;
				updateVersionDisplay();
			}
		}

		public VersionInformation NewVersionInfo {
			set {
				newVersionInfo = value;
				updateVersionDisplay();
			}
		}

		public System.DateTime LastChecked {
			set {
				// DateTime.MinValue stands for no check yet.
				if( value == System.DateTime.MinValue ) {
					lastCheckLabel.Text = "Never";
					return;
				}
				// Formats with the current culture's general date and time pattern.
				lastCheckLabel.Text = value.ToString();					   
			}
		}

		public int SearchSelectionIndex {
			get {
				return amazonSiteCombo.SelectedIndex;
			}

			set {
				// Indexes follow the order the sites are added in the constructor: 0 UK, 1 USA, 2
				// Canada. An out-of-range value leaves the current selection unchanged.
				if( value >= 0 && value < amazonSiteCombo.Items.Count ) {
					amazonSiteCombo.SelectedIndex = value;
				}
			}
		}
		#endregion

		#region Event Methods
		protected void updateVersionDisplay() {
			// Both version setters call this, so they can be set in any order. Version details
			// show only when the flag is set and the info is non-empty. Otherwise the fields are
			// cleared.
			if( newVersionAvailable && newVersionInfo != null && !newVersionInfo.IsEmpty ) {
				versionLbl.Text = newVersionInfo.CurrentVersion.ToString();
				notesTextBox.Text = newVersionInfo.Notes;
				// An empty URL keeps the link disabled.
				if( newVersionInfo.LocationURL.Length > 0 )
					websiteLink.Enabled = true;
				else
					websiteLink.Enabled = false;
				return;
			}
			versionLbl.Text = "";
			notesTextBox.Text = "";
			websiteLink.Enabled = false;
		}

		private void websiteLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			// This repeats the check in updateVersionDisplay and disables the link if the version
			// info was cleared after the link was enabled.
			if( newVersionInfo == null || newVersionInfo.IsEmpty ) {
				websiteLink.Enabled = false;
				return;
			}
			try {
				// Passing the URL to Process.Start opens it with the shell's default handler. A
				// failure is shown to the user, with the URL, instead of being thrown.
				System.Diagnostics.Process.Start( newVersionInfo.LocationURL );
			} catch( Exception ) {
				System.Windows.Forms.MessageBox.Show( "Unable to open the specified URL - ("
					+ newVersionInfo.LocationURL + ")", "NotifyTunes" );
			}
		}

		private void updatesCheckBox_CheckedChanged(object sender, System.EventArgs e) {
			// Keeps the interval combo enabled only while update checks are on, after the user
			// toggles the checkbox.
			intervalCombo.Enabled = updatesCheckBox.Checked;
		}

		private void displayLocationCombo_SelectedIndexChanged(object sender, System.EventArgs e) {
			displayEffectCombo.Enabled = true;
			// The effect combo is re-enabled before this check, so moving away from Centre always
			// unlocks it.
			if( displayLocationCombo.SelectedItem == null )
				return;
		
			// The cases must match the combo item strings exactly. A different spelling would fall
			// through to the default branch.
			switch( displayLocationCombo.SelectedItem.ToString() ) {
				case "Top Left": {
					screenLocation = GalveNex.ScreenLocation.TopLeft;
					break;
				}
				case "Top Right": {
					screenLocation = GalveNex.ScreenLocation.TopRight;
					break;
				}		    
				case "Bottom Right":	{
					screenLocation = GalveNex.ScreenLocation.BottomRight;
					break;
				}
				case "Bottom Left": {
					screenLocation = GalveNex.ScreenLocation.BottomLeft;
					break;
				}
				case "Centre": {
					screenLocation = GalveNex.ScreenLocation.Centre;
					// Centre allows only the fade effect, so the effect choice is set to Fade and
					// locked.
					SlideEffect = false;
					displayEffectCombo.Enabled = false;
					break;
				}
				// None of the combo items reach this branch. It falls back to the constructor's
				// default location.
				default: {
					screenLocation = GalveNex.ScreenLocation.BottomRight;
					break;
				}
			}
		}

		private void activateCheck_CheckedChanged(object sender, System.EventArgs e) {
			// Runs only when the user or the ActivateHotKeys setter actually changes the checked
			// state.
			updateHotKeyUI( activateCheck.Checked );
		}

		private void updateHotKeyUI( bool enable ) {
			// Disabling the group also disables the controls inside it: the shortcut list, the
			// edit button and the confirmation checkbox.
			shortcutGroup.Enabled = enable;
		}

		private void editBtn_Click(object sender, EventArgs e) {
			if( shortcutList.SelectedItem == null )
				return;

			// The dialog is prefilled with the current modifiers and key.
			HotKeyDialog dialog = new HotKeyDialog();
			// Only the hotkey setters add items, so every entry is a SystemHotKey.
			SystemHotKey hotkey = (SystemHotKey)shortcutList.SelectedItem;
			// Every modifier and the key are copied, so the dialog opens with the hotkey's current
			// combination.
			dialog.ControlMod = hotkey.ControlModifier;
			dialog.ShiftMod = hotkey.ShiftModifier;
			dialog.AltMod = hotkey.AltModifier;
			dialog.WindowsMod = hotkey.WindowsModifier;
			dialog.SelectedKey = hotkey.HKKey;

			DialogResult result = dialog.ShowDialog();
			// The group is disabled while shortcuts are off, and disabled controls raise no
			// clicks. In practice this path therefore runs with activateCheck checked.
			if( result == DialogResult.OK ) {
				// The key is registered again only while shortcuts are activated.
				if( activateCheck.Checked )
					hotkey.createHotKey( dialog.SelectedKey, dialog.ControlMod, dialog.ShiftMod, dialog.AltMod, dialog.WindowsMod );
				
				// The edited hotkey is the same object already in the list, so items are copied
				// out, cleared and re-added in the same order to make the list redraw each item's
				// text.
				ArrayList array = new ArrayList();
				// The items are copied out first because clearing a collection while a foreach
				// runs over it breaks the enumeration.
				foreach( object o in shortcutList.Items ) {
					array.Add( o );
				}
				shortcutList.Items.Clear();
				foreach( object o in array ) {
					shortcutList.Items.Add( o );
				}
			}
			// A form shown with ShowDialog is not disposed when it closes, so it is released here.
			dialog.Dispose();
		}

		/// <summary>
		/// Syncs the shortcut group with the checkbox state before the dialog first shows.
		/// </summary>
		private void NPOptionsDlg_Load(object sender, EventArgs e) {
			// activateCheck starts unchecked and the group starts enabled. If ActivateHotKeys is
			// never set, no CheckedChanged fires, and without this call the group would open
			// enabled.
			updateHotKeyUI( activateCheck.Checked );
		}

		private void shortcutList_SelectedIndexChanged(object sender, EventArgs e) {
			// The edit button starts disabled in the designer and then tracks whether a shortcut
			// is selected.
			if( shortcutList.SelectedItem == null )
				editShortcutBtn.Enabled = false;
			else
				editShortcutBtn.Enabled = true;
		}
		#endregion
	}
}
