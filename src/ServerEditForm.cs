/*
 * A dialog that creates or edits a server. On save it checks the name and address, then builds a
 * comma-joined gametype list from the selected entries or from the existing server. It creates a
 * Server if none was passed in and hands every value to ChangeTo, which writes them to
 * servers.ini. The list stays disabled until the edit box is ticked or EnableGametypesEdit runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace BattleBot3
{
	public class ServerEditForm : Form
	{
		Server srv;
		private System.ComponentModel.IContainer components = null;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			this.saveServerButton = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.adminApprovedCheckBox = new System.Windows.Forms.CheckBox();
			this.serverNameEditBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.serverAddressEditBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.serverPasswordEditBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.gametypesListBox = new System.Windows.Forms.ListBox();
			this.button1 = new System.Windows.Forms.Button();
			this.editGametypesCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// saveServerButton
			// 
			this.saveServerButton.Location =  new System.Drawing.Point(129, 261);
			this.saveServerButton.Name =  "saveServerButton";
			this.saveServerButton.Size =  new System.Drawing.Size(134, 23);
			this.saveServerButton.TabIndex =  23;
			this.saveServerButton.Text =  "Save Server";
			this.saveServerButton.UseVisualStyleBackColor =  true;
			this.saveServerButton.Click += new System.EventHandler(this.saveServerButton_Click);
			// 
			// label6
			// 
			this.label6.AutoSize =  true;
			this.label6.Location =  new System.Drawing.Point(12, 132);
			this.label6.Name =  "label6";
			this.label6.Size =  new System.Drawing.Size(178, 13);
			this.label6.TabIndex =  21;
			this.label6.Text =  "Gametypes supported by this server:";
			// 
			// adminApprovedCheckBox
			// 
			this.adminApprovedCheckBox.AutoSize =  true;
			this.adminApprovedCheckBox.Location =  new System.Drawing.Point(15, 89);
			this.adminApprovedCheckBox.Name =  "adminApprovedCheckBox";
			this.adminApprovedCheckBox.Size =  new System.Drawing.Size(146, 17);
			this.adminApprovedCheckBox.TabIndex =  19;
			this.adminApprovedCheckBox.Text =  "Server is admin approved";
			this.adminApprovedCheckBox.UseVisualStyleBackColor =  true;
			// 
			// serverNameEditBox
			// 
			this.serverNameEditBox.Location =  new System.Drawing.Point(153, 6);
			this.serverNameEditBox.Name =  "serverNameEditBox";
			this.serverNameEditBox.Size =  new System.Drawing.Size(202, 20);
			this.serverNameEditBox.TabIndex =  16;
			// 
			// label3
			// 
			this.label3.AutoSize =  true;
			this.label3.Location =  new System.Drawing.Point(12, 9);
			this.label3.Name =  "label3";
			this.label3.Size =  new System.Drawing.Size(70, 13);
			this.label3.TabIndex =  15;
			this.label3.Text =  "Server name:";
			// 
			// serverAddressEditBox
			// 
			this.serverAddressEditBox.Location =  new System.Drawing.Point(153, 32);
			this.serverAddressEditBox.Name =  "serverAddressEditBox";
			this.serverAddressEditBox.Size =  new System.Drawing.Size(202, 20);
			this.serverAddressEditBox.TabIndex =  25;
			// 
			// label1
			// 
			this.label1.AutoSize =  true;
			this.label1.Location =  new System.Drawing.Point(12, 35);
			this.label1.Name =  "label1";
			this.label1.Size =  new System.Drawing.Size(100, 13);
			this.label1.TabIndex =  24;
			this.label1.Text =  "Server address (IP):";
			// 
			// serverPasswordEditBox
			// 
			this.serverPasswordEditBox.Location =  new System.Drawing.Point(153, 58);
			this.serverPasswordEditBox.Name =  "serverPasswordEditBox";
			this.serverPasswordEditBox.Size =  new System.Drawing.Size(202, 20);
			this.serverPasswordEditBox.TabIndex =  27;
			// 
			// label2
			// 
			this.label2.AutoSize =  true;
			this.label2.Location =  new System.Drawing.Point(12, 61);
			this.label2.Name =  "label2";
			this.label2.Size =  new System.Drawing.Size(89, 13);
			this.label2.TabIndex =  26;
			this.label2.Text =  "Server password:";
			// 
			// gametypesListBox
			// 
			this.gametypesListBox.Enabled =  false;
			this.gametypesListBox.FormattingEnabled =  true;
			this.gametypesListBox.Location =  new System.Drawing.Point(12, 157);
			this.gametypesListBox.Name =  "gametypesListBox";
			this.gametypesListBox.SelectionMode =  System.Windows.Forms.SelectionMode.MultiExtended;
			this.gametypesListBox.Size =  new System.Drawing.Size(343, 95);
			this.gametypesListBox.Sorted =  true;
			this.gametypesListBox.TabIndex =  28;
			// 
			// button1
			// 
			this.button1.Location =  new System.Drawing.Point(269, 261);
			this.button1.Name =  "button1";
			this.button1.Size =  new System.Drawing.Size(86, 23);
			this.button1.TabIndex =  29;
			this.button1.Text =  "Cancel";
			this.button1.UseVisualStyleBackColor =  true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// editGametypesCheckBox
			// 
			this.editGametypesCheckBox.AutoSize =  true;
			this.editGametypesCheckBox.Location =  new System.Drawing.Point(255, 138);
			this.editGametypesCheckBox.Name =  "editGametypesCheckBox";
			this.editGametypesCheckBox.Size =  new System.Drawing.Size(100, 17);
			this.editGametypesCheckBox.TabIndex =  30;
			this.editGametypesCheckBox.Text =  "Edit Gametypes";
			this.editGametypesCheckBox.UseVisualStyleBackColor =  true;
			this.editGametypesCheckBox.CheckedChanged += new System.EventHandler(this.editGametypesCheckBox_CheckedChanged);
			// 
			// ServerEditForm
			// 
			this.AutoScaleDimensions =  new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode =  System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.ClientSize =  new System.Drawing.Size(371, 289);
			this.Controls.Add(this.editGametypesCheckBox);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.gametypesListBox);
			this.Controls.Add(this.serverPasswordEditBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.serverAddressEditBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.saveServerButton);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.adminApprovedCheckBox);
			this.Controls.Add(this.serverNameEditBox);
			this.Controls.Add(this.label3);
			this.Name =  "ServerEditForm";
			this.Text =  "Edit Server";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		public Button saveServerButton;
		private Label label6;
		public CheckBox adminApprovedCheckBox;
		public TextBox serverNameEditBox;
		private Label label3;
		public TextBox serverAddressEditBox;
		private Label label1;
		public TextBox serverPasswordEditBox;
		private Label label2;
		public ListBox gametypesListBox;
		public Button button1;
		private CheckBox editGametypesCheckBox;
		
		public ServerEditForm()
		{
			InitializeComponent();
			
			//populate gametypes
			foreach (Gametype gt in Program.gametypesList)
			{
				gametypesListBox.Items.Add(gt);
			}
		}
		
		
		public ServerEditForm(ref Server srv) : this()
		{
			this.srv = srv;
		}
		
		void button1_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		void saveServerButton_Click(object sender, EventArgs e)
		{
			// Any non-word character (anything but a letter, digit or underscore) rejects the
			// name; for example "Main_1" passes and "Main-1" does not.
			Regex re = new Regex("[\\W]+");
			if(re.Match(serverNameEditBox.Text).Success)
			{
				Program.ThrowError("Invalid Server Name" , "The server name must contain only A-Z and spaces");
			} else if (serverAddressEditBox.Text == "" || serverAddressEditBox.Text == null) {
				Program.ThrowError("Invalid Server Address" , "The server address can not be blank.");
			} else {
				string gametypes = "";
				// An existing server keeps its stored gametypes unless editing was ticked; a new
				// server always takes the selection, which may be empty.
				if (!editGametypesCheckBox.Checked && srv != null) gametypes = srv.gametypes;
				else {
					foreach(object obj in gametypesListBox.SelectedItems)
					{
						Gametype gt = (Gametype)obj;
						// Joins the selected names with commas, e.g. BA then TD gives "BA,TD", the
						// format Server splits back into gametypesArray.
						if (gametypes == "") gametypes = gt.name; else gametypes += "," + gt.name;
					}
				}
				if (srv == null)
					srv = new Server(serverNameEditBox.Text,
				                               serverAddressEditBox.Text,
				                               serverPasswordEditBox.Text,
				                               adminApprovedCheckBox.Checked,
				                               gametypes);
				srv.ChangeTo(serverNameEditBox.Text,
				             serverAddressEditBox.Text,
				             serverPasswordEditBox.Text,
				             adminApprovedCheckBox.Checked,
				             gametypes);
				
				Close();
			}
		}
		
		public void EnableGametypesEdit()
		{
			gametypesListBox.Enabled = true;
			editGametypesCheckBox.Checked = true;
		}
		
		void editGametypesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			gametypesListBox.Enabled = editGametypesCheckBox.Checked;
		}
	}
}
