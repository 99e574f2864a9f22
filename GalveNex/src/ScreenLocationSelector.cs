/*
 * Lets the user pick one of five screen positions, either by clicking button-style check boxes
 * laid out in a panel or by choosing an item from the panel's context menu. Both routes, and the
 * ScreenLocation and SelectedColor setters, end in the CheckBox overload of
 * updateLocationSelection. That overload checks and colours the chosen box, resets the others,
 * calls the registered delegate and stores the selection.
 */
namespace GalveNex
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// These values double as indexes into locationOptions, so their order must match the array
	/// filled in the constructor.
	/// </summary>
	public enum ScreenLocation { TopLeft = 0, TopRight, Centre, BottomRight, BottomLeft };

	public class ScreenLocationSelector : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Represents a method which should handle a change to the selected location on the 
		/// ScreenLocationSelector control.
		/// </summary>
		public delegate void SelectionChangeDelegate(ScreenLocation selection);
		/// <summary>
		/// Holds a single delegate rather than an event, so each assignment replaces the previous
		/// handler; null means no notification is sent.
		/// </summary>
		private SelectionChangeDelegate onSelectionChangeHandler;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox topLeftCheck;
		private System.Windows.Forms.CheckBox topRightCheck;
		private System.Windows.Forms.CheckBox bottomLeftCheck;
		private System.Windows.Forms.CheckBox bottomRightCheck;
		private System.Windows.Forms.CheckBox centreCheck;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox[] locationOptions;

		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem topLeftMI;
		private System.Windows.Forms.MenuItem topRightMI;
		private System.Windows.Forms.MenuItem centreMI;
		private System.Windows.Forms.MenuItem bottomRightMI;
		private System.Windows.Forms.MenuItem bottomLeftMI;
		private ScreenLocation selectedLocation;

		private System.Drawing.Color selectedColor;
		private System.Windows.Forms.ToolTip toolTip1;
		private Color normalColor;

		[Description("Sets the colour of the check button when selected.")]
		[DefaultValue(typeof(Color),"White")]
		public System.Drawing.Color SelectedColor
		{
			get { return this.selectedColor; }
			set 
			{ 
				this.selectedColor = value;
				// Re-applying the current selection repaints it in the new colour at once, and
				// this also calls the change handler.
				this.updateLocationSelection(this.selectedLocation);
			}
		}

		public ScreenLocation ScreenLocation
		{
			set
			{
				this.selectedLocation = value;
				// Storing the value here is repeated inside updateLocationSelection; this setter
				// also notifies the change handler.
				this.updateLocationSelection(value);
			}

			get
			{
				return this.selectedLocation;
			}
		}

		/// <summary>
		/// Sets the method which handles the instance when the selected location changes.
		/// </summary>
		public SelectionChangeDelegate OnChangeEventHandler
		{
			set
			{
				this.onSelectionChangeHandler = value;
			}
		}

		public ScreenLocationSelector()
		{
			this.InitializeComponent();

			this.onSelectionChangeHandler = null;

			// Create an array so we can refer to the check buttons easily
			this.locationOptions = new CheckBox[5];
			locationOptions[0] = topLeftCheck;
			locationOptions[1] = topRightCheck;
			locationOptions[2] = centreCheck;
			locationOptions[3] = bottomRightCheck;
			locationOptions[4] = bottomLeftCheck;

			this.selectedColor = Color.White;
			// Remembers the designer's back colour so unselected boxes can be restored to it.
			this.normalColor = topLeftCheck.BackColor;

			// Set the location
			this.selectedLocation = ScreenLocation.BottomRight;
			// No handler is set yet, so this initial selection sends no notification.
			this.updateLocationSelection(this.selectedLocation);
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.centreCheck = new System.Windows.Forms.CheckBox();
			this.bottomRightCheck = new System.Windows.Forms.CheckBox();
			this.bottomLeftCheck = new System.Windows.Forms.CheckBox();
			this.topRightCheck = new System.Windows.Forms.CheckBox();
			this.topLeftCheck = new System.Windows.Forms.CheckBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.topLeftMI = new System.Windows.Forms.MenuItem();
			this.topRightMI = new System.Windows.Forms.MenuItem();
			this.centreMI = new System.Windows.Forms.MenuItem();
			this.bottomRightMI = new System.Windows.Forms.MenuItem();
			this.bottomLeftMI = new System.Windows.Forms.MenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.SuspendLayout();

			// 
			// panel1
			// 
			this.panel1.Anchor = AnchorStyles.None;
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(192)));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.ContextMenu = this.contextMenu1;
			this.panel1.Controls.Add(this.centreCheck);
			this.panel1.Controls.Add(this.bottomRightCheck);
			this.panel1.Controls.Add(this.bottomLeftCheck);
			this.panel1.Controls.Add(this.topRightCheck);
			this.panel1.Controls.Add(this.topLeftCheck);
			this.panel1.Location = new System.Drawing.Point(2, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(100, 100);
			this.panel1.TabIndex = 5;
			// 
			// centreCheck
			// 
			this.centreCheck.Anchor = AnchorStyles.None;
			this.centreCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.centreCheck.BackColor = SystemColors.Control;
			this.centreCheck.Location = new System.Drawing.Point(40, 40);
			this.centreCheck.Name = "centreCheck";
			this.centreCheck.Size = new System.Drawing.Size(16, 16);
			this.centreCheck.TabIndex = 4;
			this.centreCheck.TabStop = false;
			this.toolTip1.SetToolTip(this.centreCheck, "Centre");
			this.centreCheck.Click += new System.EventHandler(this.locationCheck_Click);
			// 
			// bottomRightCheck
			// 
			this.bottomRightCheck.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.bottomRightCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.bottomRightCheck.BackColor = SystemColors.Control;
			this.bottomRightCheck.Location = new System.Drawing.Point(80, 80);
			this.bottomRightCheck.Name = "bottomRightCheck";
			this.bottomRightCheck.Size = new System.Drawing.Size(16, 16);
			this.bottomRightCheck.TabIndex = 3;
			this.bottomRightCheck.TabStop = false;
			this.toolTip1.SetToolTip(this.bottomRightCheck, "Bottom right");
			this.bottomRightCheck.Click += new System.EventHandler(this.locationCheck_Click);
			// 
			// bottomLeftCheck
			// 
			this.bottomLeftCheck.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.bottomLeftCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.bottomLeftCheck.BackColor = SystemColors.Control;
			this.bottomLeftCheck.Location = new System.Drawing.Point(0, 80);
			this.bottomLeftCheck.Name = "bottomLeftCheck";
			this.bottomLeftCheck.Size = new System.Drawing.Size(16, 16);
			this.bottomLeftCheck.TabIndex = 2;
			this.bottomLeftCheck.TabStop = false;
			this.toolTip1.SetToolTip(this.bottomLeftCheck, "Bottom left");
			this.bottomLeftCheck.Click += new System.EventHandler(this.locationCheck_Click);
			// 
			// topRightCheck
			// 
			this.topRightCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.topRightCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.topRightCheck.BackColor = SystemColors.Control;
			this.topRightCheck.Location = new System.Drawing.Point(80, 0);
			this.topRightCheck.Name = "topRightCheck";
			this.topRightCheck.Size = new System.Drawing.Size(16, 16);
			this.topRightCheck.TabIndex = 1;
			this.topRightCheck.TabStop = false;
			this.toolTip1.SetToolTip(this.topRightCheck, "Top right");
			this.topRightCheck.Click += new System.EventHandler(this.locationCheck_Click);
			// 
			// topLeftCheck
			// 
			this.topLeftCheck.Appearance = System.Windows.Forms.Appearance.Button;
			this.topLeftCheck.BackColor = SystemColors.Control;
			this.topLeftCheck.Location = new System.Drawing.Point(0, 0);
			this.topLeftCheck.Name = "topLeftCheck";
			this.topLeftCheck.Size = new System.Drawing.Size(16, 16);
			this.topLeftCheck.TabIndex = 0;
			this.topLeftCheck.TabStop = false;
			this.toolTip1.SetToolTip(this.topLeftCheck, "Top left");
			this.topLeftCheck.Click += new System.EventHandler(this.locationCheck_Click);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.topLeftMI,
																						 this.topRightMI,
																						 this.centreMI,
																						 this.bottomRightMI,
																						 this.bottomLeftMI});
			// 
			// topLeftMI
			// 
			this.topLeftMI.Index = 0;
			this.topLeftMI.Text = "Top Left";
			this.topLeftMI.Click += new System.EventHandler(this.topLeftMI_Click);
			// 
			// topRightMI
			// 
			this.topRightMI.Index = 1;
			this.topRightMI.Text = "Top Right";
			this.topRightMI.Click += new System.EventHandler(this.topRightMI_Click);
			// 
			// centreMI
			// 
			this.centreMI.Index = 2;
			this.centreMI.Text = "Centre";
			this.centreMI.Click += new System.EventHandler(this.centreMI_Click);
			// 
			// bottomRightMI
			// 
			this.bottomRightMI.Index = 3;
			this.bottomRightMI.Text = "Bottom Right";
			this.bottomRightMI.Click += new System.EventHandler(this.bottomRightMI_Click);
			// 
			// bottomLeftMI
			// 
			this.bottomLeftMI.Index = 4;
			this.bottomLeftMI.Text = "Bottom Left";
			this.bottomLeftMI.Click += new System.EventHandler(this.bottomLeftMI_Click);
			// 
			// ScreenLocationSelector
			// 
			this.Controls.Add(this.panel1);
			this.Name = "ScreenLocationSelector";
			this.Size = new System.Drawing.Size(104, 104);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void locationCheck_Click(object sender, System.EventArgs e)
		{
			CheckBox checkRadio = sender as CheckBox;

			this.updateLocationSelection(checkRadio);
		}

		private void updateLocationSelection(CheckBox selected)
		{
			for (int i = 0; i < locationOptions.Length; i++)
			{
				// For example, clicking centreCheck matches at i = 2, so the handler receives
				// ScreenLocation.Centre. A box that is not in the array matches nothing: every box
				// is unchecked and selectedLocation is left as it was.
				if (locationOptions[i] == selected)
				{
					locationOptions[i].Checked = true;
					locationOptions[i].BackColor = this.selectedColor;
					// The handler runs before selectedLocation is assigned, so reading
					// ScreenLocation inside the handler still returns the previous value.
					if (this.onSelectionChangeHandler != null)
						this.onSelectionChangeHandler((ScreenLocation)i);
					this.selectedLocation = (ScreenLocation)i;
				}
				else
				{
					locationOptions[i].Checked = false;
					locationOptions[i].BackColor = normalColor;
				}
			}
		}

		#region Context menu event handlers
		private void topRightMI_Click(object sender, System.EventArgs e)
		{
			this.updateLocationSelection(ScreenLocation.TopRight);
		}

		private void topLeftMI_Click(object sender, System.EventArgs e)
		{
			this.updateLocationSelection(ScreenLocation.TopLeft);
		}

		private void centreMI_Click(object sender, System.EventArgs e)
		{
			this.updateLocationSelection(ScreenLocation.Centre);
		}

		private void bottomRightMI_Click(object sender, System.EventArgs e)
		{
			this.updateLocationSelection(ScreenLocation.BottomRight);
		}

		private void bottomLeftMI_Click(object sender, System.EventArgs e)
		{
			this.updateLocationSelection(ScreenLocation.BottomLeft);
		}
		#endregion

		private void updateLocationSelection(ScreenLocation location)
		{
			// The enum value is used directly as an array index, so a value outside 0 to 4 throws
			// IndexOutOfRangeException.
			this.updateLocationSelection(this.locationOptions[(int)location]);
		}

	}
}
