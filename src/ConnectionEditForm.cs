/*
 * A modal dialog for the IRC connection settings. The constructor fills its five boxes from
 * Program's static values. Save passes the edited text of every box to
 * Program.EditConnectionSettings and then closes. Cancel closes without calling anything, so no
 * change is kept.
 */
using System;
using System.Windows.Forms;

namespace BattleBot3
{
	public class ConnectionEditForm : Form
	{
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
			this.saveConnectionButton = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.nickEditBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.serverEditBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.qauthEditBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.qauthPassEditBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.chansEditBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize =  true;
			this.label1.Location =  new System.Drawing.Point(12, 9);
			this.label1.Name =  "label1";
			this.label1.TabIndex =  0;
			this.label1.Text =  "IRC nick:";
			// 
			// nickEditBox
			// 
			this.nickEditBox.Location =  new System.Drawing.Point(153, 6);
			this.nickEditBox.Name =  "nickEditBox";
			this.nickEditBox.Size =  new System.Drawing.Size(202, 20);
			this.nickEditBox.TabIndex =  1;
			// 
			// label2
			// 
			this.label2.AutoSize =  true;
			this.label2.Location =  new System.Drawing.Point(12, 35);
			this.label2.Name =  "label2";
			this.label2.TabIndex =  2;
			this.label2.Text =  "Server (address:port):";
			// 
			// serverEditBox
			// 
			this.serverEditBox.Location =  new System.Drawing.Point(153, 32);
			this.serverEditBox.Name =  "serverEditBox";
			this.serverEditBox.Size =  new System.Drawing.Size(202, 20);
			this.serverEditBox.TabIndex =  3;
			// 
			// label3
			// 
			this.label3.AutoSize =  true;
			this.label3.Location =  new System.Drawing.Point(12, 61);
			this.label3.Name =  "label3";
			this.label3.TabIndex =  4;
			this.label3.Text =  "Q auth name:";
			// 
			// qauthEditBox
			// 
			this.qauthEditBox.Location =  new System.Drawing.Point(153, 58);
			this.qauthEditBox.Name =  "qauthEditBox";
			this.qauthEditBox.Size =  new System.Drawing.Size(202, 20);
			this.qauthEditBox.TabIndex =  5;
			// 
			// label4
			// 
			this.label4.AutoSize =  true;
			this.label4.Location =  new System.Drawing.Point(12, 87);
			this.label4.Name =  "label4";
			this.label4.TabIndex =  6;
			this.label4.Text =  "Q auth password:";
			// 
			// qauthPassEditBox
			// 
			this.qauthPassEditBox.Location =  new System.Drawing.Point(153, 84);
			this.qauthPassEditBox.Name =  "qauthPassEditBox";
			this.qauthPassEditBox.Size =  new System.Drawing.Size(202, 20);
			this.qauthPassEditBox.TabIndex =  7;
			// 
			// label5
			// 
			this.label5.AutoSize =  true;
			this.label5.Location =  new System.Drawing.Point(12, 113);
			this.label5.Name =  "label5";
			this.label5.TabIndex =  8;
			this.label5.Text =  "Channels:";
			// 
			// chansEditBox
			// 
			this.chansEditBox.Location =  new System.Drawing.Point(153, 110);
			this.chansEditBox.Name =  "chansEditBox";
			this.chansEditBox.Size =  new System.Drawing.Size(202, 20);
			this.chansEditBox.TabIndex =  9;
			// 
			// saveConnectionButton
			// 
			this.saveConnectionButton.Location =  new System.Drawing.Point(129, 139);
			this.saveConnectionButton.Name =  "saveConnectionButton";
			this.saveConnectionButton.Size =  new System.Drawing.Size(134, 23);
			this.saveConnectionButton.TabIndex =  10;
			this.saveConnectionButton.Text =  "Save";
			this.saveConnectionButton.UseVisualStyleBackColor =  true;
			this.saveConnectionButton.Click += new System.EventHandler(this.saveConnectionButton_Click);
			// 
			// button1
			// 
			this.button1.Location =  new System.Drawing.Point(269, 139);
			this.button1.Name =  "button1";
			this.button1.Size =  new System.Drawing.Size(86, 23);
			this.button1.TabIndex =  11;
			this.button1.Text =  "Cancel";
			this.button1.UseVisualStyleBackColor =  true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// ConnectionEditForm
			// 
			this.AutoScaleDimensions =  new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode =  System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.ClientSize =  new System.Drawing.Size(371, 170);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.saveConnectionButton);
			this.Controls.Add(this.chansEditBox);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.qauthPassEditBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.qauthEditBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.serverEditBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.nickEditBox);
			this.Controls.Add(this.label1);
			this.Name =  "ConnectionEditForm";
			this.Text =  "Edit Connection";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		public Button saveConnectionButton;
		public Button button1;
		private Label label1;
		public TextBox nickEditBox;
		private Label label2;
		public TextBox serverEditBox;
		private Label label3;
		public TextBox qauthEditBox;
		private Label label4;
		public TextBox qauthPassEditBox;
		private Label label5;
		public TextBox chansEditBox;
		
		public ConnectionEditForm()
		{
			InitializeComponent();
			
			nickEditBox.Text = Program.nick;
			// Server and port share one box, joined as address:port. For example, a server of
			// irc.example.net and a port of 6667 show as irc.example.net:6667. The combined text
			// goes back unsplit on save.
			serverEditBox.Text = Program.server + ":" + Program.port;
			qauthEditBox.Text = Program.qauth;
			qauthPassEditBox.Text = Program.qauthpass;
			chansEditBox.Text = Program.chans;
		}
		
		void button1_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		void saveConnectionButton_Click(object sender, EventArgs e)
		{
			// Each value goes on as the raw box text, even when empty. Any splitting or checking
			// is left to EditConnectionSettings.
			Program.EditConnectionSettings(nickEditBox.Text, serverEditBox.Text, qauthEditBox.Text, qauthPassEditBox.Text, chansEditBox.Text);
			Close();
		}
	}
}
