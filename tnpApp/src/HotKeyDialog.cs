/*
 * A modal form lets the user build a shortcut from the Control, Shift, Alt and Windows modifier
 * checkboxes plus one key from a fixed list. The caller sets HotKeyName and the modifier and key
 * properties, shows the form, and reads the same properties back, since OK and Cancel close it
 * through their DialogResult values. Checkbox events, combo changes, property setters and the Load
 * event all lead to updateUIBasedOnSelection, which keeps OK and Test enabled only for a usable
 * combination. Test hands the current selection to SystemHotKey.testHotKeyCombination and shows
 * the outcome in a label.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MIVITRA.Utilities;

namespace tnpApp
{
	public class HotKeyDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Unlike the other three modifier boxes, this one is wired to CheckedChanged rather than
		/// Click, so changing it from code also raises the refresh.
		/// </summary>
		private System.Windows.Forms.CheckBox cntrlModCheck;
		private System.Windows.Forms.CheckBox shiftModCheck;
		private System.Windows.Forms.CheckBox altModCheck;
		private System.Windows.Forms.CheckBox wndModCheck;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button testHKButton;
		private System.Windows.Forms.ComboBox keyCombo;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Label testResultLbl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HotKeyDialog()
		{
			InitializeComponent();

			int	iI;

			// None is listed first and selected, so SelectedItem always holds a Keys value for the
			// casts below and OK starts disabled.
			keyCombo.Items.Add(Keys.None);
			// The letter keys and F1 to F12 each have consecutive Keys values, so a plain range
			// covers them.
			for(iI=(int)Keys.A;iI<=(int)Keys.Z;++iI)
			{
				keyCombo.Items.Add((Keys)iI);
			}
			for(iI=(int)Keys.F1;iI<=(int)Keys.F12;++iI)
			{
				keyCombo.Items.Add((Keys)iI);
			}
			keyCombo.Items.Add(Keys.Up);
			keyCombo.Items.Add(Keys.Down);
			keyCombo.Items.Add(Keys.Left);
			keyCombo.Items.Add(Keys.Right);
			keyCombo.Items.Add(Keys.Insert);
			keyCombo.Items.Add(Keys.Delete);
			keyCombo.Items.Add(Keys.PageUp);
			keyCombo.Items.Add(Keys.PageDown);
			keyCombo.Items.Add(Keys.Home);
			keyCombo.Items.Add(Keys.End);
			keyCombo.Items.Add(Keys.Back);
			keyCombo.SelectedItem = Keys.None;
		}

		/// <summary>
		/// Write-only; the window title becomes "Shortcut - " plus the value, so "Paste" gives
		/// "Shortcut - Paste".
		/// </summary>
		public string HotKeyName
		{
			set
			{
				this.Text = "Shortcut - " + value;
			}
		}

		public bool ControlMod
		{
			get
			{
				return cntrlModCheck.Checked;
			}
			set
			{
				cntrlModCheck.Checked = value;

				// Assigning Checked raises CheckedChanged only when the value actually changes, so
				// this call also covers assigning the value it already has.
				updateUIBasedOnSelection();
			}
		}

		public bool AltMod
		{
			get
			{
				return altModCheck.Checked;
			}
			// Shift, Alt and Windows refresh on Click, which setting Checked from code does not
			// raise, so the refresh is called here directly.
			set
			{
				altModCheck.Checked = value;
				updateUIBasedOnSelection();
			}
		}

		public bool ShiftMod
		{
			get
			{
				return shiftModCheck.Checked;
			}
			set
			{
				shiftModCheck.Checked = value;
				updateUIBasedOnSelection();
			}
		}

		public bool WindowsMod
		{
			get
			{
				return wndModCheck.Checked;
			}
			set
			{
				wndModCheck.Checked = value;
				updateUIBasedOnSelection();
			}
		}

		/// <summary>
		/// The getter's cast holds because the combo is a DropDownList filled only with Keys
		/// values.
		/// </summary>
		public Keys SelectedKey
		{
			get
			{
				return (Keys)keyCombo.SelectedItem;
			}
			set
			{
				keyCombo.SelectedItem = value;
				// SelectedIndexChanged fires only when the index moves, so reselecting the current
				// key still needs this explicit refresh.
				updateUIBasedOnSelection();
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HotKeyDialog));
			cntrlModCheck = new System.Windows.Forms.CheckBox();
			shiftModCheck = new System.Windows.Forms.CheckBox();
			altModCheck = new System.Windows.Forms.CheckBox();
			wndModCheck = new System.Windows.Forms.CheckBox();
			groupBox1 = new System.Windows.Forms.GroupBox();
			keyCombo = new System.Windows.Forms.ComboBox();
			label1 = new System.Windows.Forms.Label();
			testHKButton = new System.Windows.Forms.Button();
			cancelBtn = new System.Windows.Forms.Button();
			okBtn = new System.Windows.Forms.Button();
			testResultLbl = new System.Windows.Forms.Label();
			groupBox1.SuspendLayout();
			SuspendLayout();
			// 
			// cntrlModCheck
			// 
			cntrlModCheck.Location = new System.Drawing.Point(24, 32);
			cntrlModCheck.Name = "cntrlModCheck";
			cntrlModCheck.Size = new System.Drawing.Size(72, 24);
			cntrlModCheck.TabIndex = 0;
			cntrlModCheck.Text = "Control +";
			cntrlModCheck.CheckedChanged += new System.EventHandler(modCheck_Changed);
			// 
			// shiftModCheck
			// 
			shiftModCheck.Location = new System.Drawing.Point(104, 32);
			shiftModCheck.Name = "shiftModCheck";
			shiftModCheck.Size = new System.Drawing.Size(56, 24);
			shiftModCheck.TabIndex = 1;
			shiftModCheck.Text = "Shift +";
			shiftModCheck.Click += new System.EventHandler(modCheck_Changed);
			// 
			// altModCheck
			// 
			altModCheck.Location = new System.Drawing.Point(168, 32);
			altModCheck.Name = "altModCheck";
			altModCheck.Size = new System.Drawing.Size(48, 24);
			altModCheck.TabIndex = 2;
			altModCheck.Text = "Alt +";
			altModCheck.Click += new System.EventHandler(modCheck_Changed);
			// 
			// wndModCheck
			// 
			wndModCheck.Location = new System.Drawing.Point(224, 32);
			wndModCheck.Name = "wndModCheck";
			wndModCheck.Size = new System.Drawing.Size(72, 24);
			wndModCheck.TabIndex = 3;
			wndModCheck.Text = "Windows";
			wndModCheck.Click += new System.EventHandler(modCheck_Changed);
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(altModCheck);
			groupBox1.Controls.Add(cntrlModCheck);
			groupBox1.Controls.Add(shiftModCheck);
			groupBox1.Controls.Add(wndModCheck);
			groupBox1.Location = new System.Drawing.Point(16, 16);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(312, 80);
			groupBox1.TabIndex = 4;
			groupBox1.TabStop = false;
			groupBox1.Text = "Select Modifiers";
			// 
			// keyCombo
			// 
			keyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			keyCombo.Location = new System.Drawing.Point(96, 121);
			keyCombo.Name = "keyCombo";
			keyCombo.Size = new System.Drawing.Size(144, 21);
			keyCombo.TabIndex = 0;
			keyCombo.SelectedIndexChanged += new System.EventHandler(keyCombo_SelectedIndexChanged);
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(16, 120);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(72, 23);
			label1.TabIndex = 5;
			label1.Text = "Select Key:";
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// testHKButton
			// 
			testHKButton.Location = new System.Drawing.Point(256, 120);
			testHKButton.Name = "testHKButton";
			testHKButton.TabIndex = 6;
			testHKButton.Text = "Test";
			testHKButton.Click += new System.EventHandler(testHKButton_Click);
			// 
			// cancelBtn
			// 
			cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelBtn.Location = new System.Drawing.Point(256, 160);
			cancelBtn.Name = "cancelBtn";
			cancelBtn.TabIndex = 7;
			cancelBtn.Text = "Cancel";
			// 
			// okBtn
			// 
			okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			okBtn.Location = new System.Drawing.Point(168, 160);
			okBtn.Name = "okBtn";
			okBtn.TabIndex = 8;
			okBtn.Text = "OK";
			// 
			// testResultLbl
			// 
			testResultLbl.Location = new System.Drawing.Point(16, 160);
			testResultLbl.Name = "testResultLbl";
			testResultLbl.Size = new System.Drawing.Size(136, 23);
			testResultLbl.TabIndex = 9;
			testResultLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			testResultLbl.Visible = false;
			// 
			// HotKeyDialog
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(346, 199);
			ControlBox = false;
			Controls.Add(testResultLbl);
			Controls.Add(okBtn);
			Controls.Add(cancelBtn);
			Controls.Add(testHKButton);
			Controls.Add(label1);
			Controls.Add(groupBox1);
			Controls.Add(keyCombo);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "HotKeyDialog";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Shortcut";
			Load += new System.EventHandler(HotKeyDialog_Load);
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		private void modCheck_Changed(object sender, System.EventArgs e)
		{
			updateUIBasedOnSelection();
		}

		/// <summary>
		/// Enables OK and Test only when at least one modifier is checked and a key other than None
		/// is chosen. Any change hides the last test result, since it no longer applies.
		/// </summary>
		private void updateUIBasedOnSelection()
		{
			// For example, Control checked with key None disables both buttons, and Shift with F5
			// enables them.
			if( (false == cntrlModCheck.Checked && false == shiftModCheck.Checked &&
				false == altModCheck.Checked && false == wndModCheck.Checked) ||
				(Keys)keyCombo.SelectedItem == Keys.None)
			{
				okBtn.Enabled = false;
				testHKButton.Enabled = false;
			}
			else
			{
				okBtn.Enabled = true;
				testHKButton.Enabled = true;
			}

			// Any new selection hides the previous verdict.
			testResultLbl.Visible = false;
		}

		private void keyCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			updateUIBasedOnSelection();
		}

		/// <summary>
		/// Recomputes on show, after the caller's property setters have run.
		/// </summary>
		private void HotKeyDialog_Load(object sender, System.EventArgs e)
		{
			updateUIBasedOnSelection();
		}

		/// <summary>
		/// A failed test disables OK until the selection changes or a later test passes, because
		/// updateUIBasedOnSelection re-enables it on every change.
		/// </summary>
		private void testHKButton_Click(object sender, System.EventArgs e)
		{
			// Tests the modifiers and key exactly as the controls show them now, not as the caller
			// set them.
			bool	bSuccess = SystemHotKey.testHotKeyCombination(

					this, (Keys)keyCombo.SelectedItem, cntrlModCheck.Checked, shiftModCheck.Checked, altModCheck.Checked, wndModCheck.Checked
																		);

			if(true == bSuccess)
			{
				testResultLbl.Text = "Valid combination";
				testResultLbl.ForeColor = Color.Black;
				// A pass re-enables OK, which matters after an earlier failed test had disabled
				// it.
				okBtn.Enabled = true;
			}
			else
			{
				testResultLbl.Text = "Invalid combination";
				testResultLbl.ForeColor = Color.Red;

				okBtn.Enabled = false;
			}

			// The label stays visible until the next change runs updateUIBasedOnSelection.
			testResultLbl.Visible = true;
		}
	}
}
