/*
 * The bot's main window, with five tabs plus a read-only status log. The buttons on the tabs
 * change no state themselves: they hand off to Program's static members and command methods, or to
 * the server and connection edit dialogs. Settings and gametype edits are written to their INI
 * data, saved to disk and then pushed back into the UI through Program. Current-pickup actions are
 * turned into command argument arrays and run as if sent to the connection's first channel.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BattleBot3
{
	public class mainForm : Form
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
			this.mainTabControl = new System.Windows.Forms.TabControl();
			this.currentPickupTabPage = new System.Windows.Forms.TabPage();
			this.botSettingsTabPage = new System.Windows.Forms.TabPage();
			this.gametypesTabPage = new System.Windows.Forms.TabPage();
			this.serversTabPage = new System.Windows.Forms.TabPage();
			this.bansTabPage = new System.Windows.Forms.TabPage();
			this.currentPickupcurrentPickupLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.currentPickupCurrentPlayersListBox = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.currentPickupNotCurrentPlayersListBox = new System.Windows.Forms.ListBox();
			this.currentPickupForceRemoveButton = new System.Windows.Forms.Button();
			this.currentPickupForceAddNotCurrentPositionDropDown = new System.Windows.Forms.ComboBox();
			this.currentPickupForceAddButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.currentPickupGametypesComboBox = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.currentPickupMapsComboBox = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.currentPickupServersComboBox = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.currentPickupOwnersComboBox = new System.Windows.Forms.ComboBox();
			this.currentPickupNewPickupButton = new System.Windows.Forms.Button();
			this.botSettingsConnectionLabel = new System.Windows.Forms.Label();
			this.botSettingsConnectionChangeButton = new System.Windows.Forms.Button();
			this.botSettingsConnectButton = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.botSettingsPickupTimeoutEditBox = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.botSettingsMinimumWaitEditBox = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.botSettingsPromoteWaitEditBox = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.botSettingsMapvoteTimeEditBox = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.botSettingsPickupNoteEditBox = new System.Windows.Forms.TextBox();
			this.botSettingsSaveButton = new System.Windows.Forms.Button();
			this.botSettingsAutoReconnectCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsNonOpsMakePickupCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsNoticePlayersCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsMessageOnJoinCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsAllowIPCommandCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsEnableFloodControlCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsForceMapsCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsBanBansCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsAllowAddServersCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsMultipleMapvotesCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsAllowMapvotesCheckBox = new System.Windows.Forms.CheckBox();
			this.botSettingsOwnersModeCheckBox = new System.Windows.Forms.CheckBox();
			this.gametypesList = new System.Windows.Forms.ListBox();
			this.gametypesDeleteButton = new System.Windows.Forms.Button();
			this.serversList = new System.Windows.Forms.ListBox();
			this.serversAddButton = new System.Windows.Forms.Button();
			this.serversEditButton = new System.Windows.Forms.Button();
			this.serversDeleteButton = new System.Windows.Forms.Button();
			this.bansList = new System.Windows.Forms.ListBox();
			this.statusWindow = new System.Windows.Forms.TextBox();
			this.showRaws = new System.Windows.Forms.CheckBox();
			this.mainTabControl.SuspendLayout();
			this.currentPickupTabPage.SuspendLayout();
			this.botSettingsTabPage.SuspendLayout();
			this.gametypesTabPage.SuspendLayout();
			this.serversTabPage.SuspendLayout();
			this.bansTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainTabControl
			// 
			this.mainTabControl.Controls.Add(this.currentPickupTabPage);
			this.mainTabControl.Controls.Add(this.botSettingsTabPage);
			this.mainTabControl.Controls.Add(this.gametypesTabPage);
			this.mainTabControl.Controls.Add(this.serversTabPage);
			this.mainTabControl.Controls.Add(this.bansTabPage);
			this.mainTabControl.Location =  new System.Drawing.Point(12, 12);
			this.mainTabControl.Name =  "mainTabControl";
			this.mainTabControl.SelectedIndex =  0;
			this.mainTabControl.Size =  new System.Drawing.Size(612, 320);
			this.mainTabControl.TabIndex =  0;
			// 
			// currentPickupTabPage
			// 
			this.currentPickupTabPage.Controls.Add(this.currentPickupNewPickupButton);
			this.currentPickupTabPage.Controls.Add(this.currentPickupOwnersComboBox);
			this.currentPickupTabPage.Controls.Add(this.label6);
			this.currentPickupTabPage.Controls.Add(this.currentPickupServersComboBox);
			this.currentPickupTabPage.Controls.Add(this.label5);
			this.currentPickupTabPage.Controls.Add(this.currentPickupMapsComboBox);
			this.currentPickupTabPage.Controls.Add(this.label4);
			this.currentPickupTabPage.Controls.Add(this.currentPickupGametypesComboBox);
			this.currentPickupTabPage.Controls.Add(this.label3);
			this.currentPickupTabPage.Controls.Add(this.currentPickupForceAddButton);
			this.currentPickupTabPage.Controls.Add(this.currentPickupForceAddNotCurrentPositionDropDown);
			this.currentPickupTabPage.Controls.Add(this.currentPickupForceRemoveButton);
			this.currentPickupTabPage.Controls.Add(this.currentPickupNotCurrentPlayersListBox);
			this.currentPickupTabPage.Controls.Add(this.label2);
			this.currentPickupTabPage.Controls.Add(this.currentPickupCurrentPlayersListBox);
			this.currentPickupTabPage.Controls.Add(this.label1);
			this.currentPickupTabPage.Controls.Add(this.currentPickupcurrentPickupLabel);
			this.currentPickupTabPage.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.currentPickupTabPage.Location =  new System.Drawing.Point(4, 22);
			this.currentPickupTabPage.Name =  "currentPickupTabPage";
			this.currentPickupTabPage.Padding =  new System.Windows.Forms.Padding(3);
			this.currentPickupTabPage.Size =  new System.Drawing.Size(604, 294);
			this.currentPickupTabPage.TabIndex =  0;
			this.currentPickupTabPage.Text =  "Current Pickup";
			// 
			// currentPickupcurrentPickupLabel
			// 
			this.currentPickupcurrentPickupLabel.AutoSize =  true;
			this.currentPickupcurrentPickupLabel.Location =  new System.Drawing.Point(8, 10);
			this.currentPickupcurrentPickupLabel.Name =  "currentPickupcurrentPickupLabel";
			this.currentPickupcurrentPickupLabel.TabIndex =  0;
			this.currentPickupcurrentPickupLabel.Text =  "(No pickup currently)";
			// 
			// label1
			// 
			this.label1.AutoSize =  true;
			this.label1.Location =  new System.Drawing.Point(8, 32);
			this.label1.Name =  "label1";
			this.label1.TabIndex =  1;
			this.label1.Text =  "Players in the pickup:";
			// 
			// currentPickupCurrentPlayersListBox
			// 
			this.currentPickupCurrentPlayersListBox.FormattingEnabled =  true;
			this.currentPickupCurrentPlayersListBox.Location =  new System.Drawing.Point(8, 50);
			this.currentPickupCurrentPlayersListBox.Name =  "currentPickupCurrentPlayersListBox";
			this.currentPickupCurrentPlayersListBox.Size =  new System.Drawing.Size(170, 186);
			this.currentPickupCurrentPlayersListBox.TabIndex =  2;
			// 
			// label2
			// 
			this.label2.AutoSize =  true;
			this.label2.Location =  new System.Drawing.Point(186, 32);
			this.label2.Name =  "label2";
			this.label2.TabIndex =  3;
			this.label2.Text =  "Players not in the pickup:";
			// 
			// currentPickupNotCurrentPlayersListBox
			// 
			this.currentPickupNotCurrentPlayersListBox.FormattingEnabled =  true;
			this.currentPickupNotCurrentPlayersListBox.Location =  new System.Drawing.Point(186, 50);
			this.currentPickupNotCurrentPlayersListBox.Name =  "currentPickupNotCurrentPlayersListBox";
			this.currentPickupNotCurrentPlayersListBox.Size =  new System.Drawing.Size(170, 186);
			this.currentPickupNotCurrentPlayersListBox.TabIndex =  4;
			// 
			// currentPickupForceRemoveButton
			// 
			this.currentPickupForceRemoveButton.Location =  new System.Drawing.Point(8, 244);
			this.currentPickupForceRemoveButton.Name =  "currentPickupForceRemoveButton";
			this.currentPickupForceRemoveButton.Size =  new System.Drawing.Size(170, 23);
			this.currentPickupForceRemoveButton.TabIndex =  5;
			this.currentPickupForceRemoveButton.Text =  "Force remove";
			this.currentPickupForceRemoveButton.UseVisualStyleBackColor =  true;
			this.currentPickupForceRemoveButton.Click += new System.EventHandler(this.currentPickupForceRemoveButton_Click);
			// 
			// currentPickupForceAddNotCurrentPositionDropDown
			// 
			this.currentPickupForceAddNotCurrentPositionDropDown.DropDownStyle =  System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currentPickupForceAddNotCurrentPositionDropDown.FormattingEnabled =  true;
			this.currentPickupForceAddNotCurrentPositionDropDown.Location =  new System.Drawing.Point(186, 245);
			this.currentPickupForceAddNotCurrentPositionDropDown.Name =  "currentPickupForceAddNotCurrentPositionDropDown";
			this.currentPickupForceAddNotCurrentPositionDropDown.Size =  new System.Drawing.Size(80, 21);
			this.currentPickupForceAddNotCurrentPositionDropDown.TabIndex =  6;
			// 
			// currentPickupForceAddButton
			// 
			this.currentPickupForceAddButton.Location =  new System.Drawing.Point(272, 244);
			this.currentPickupForceAddButton.Name =  "currentPickupForceAddButton";
			this.currentPickupForceAddButton.Size =  new System.Drawing.Size(84, 23);
			this.currentPickupForceAddButton.TabIndex =  7;
			this.currentPickupForceAddButton.Text =  "Force add";
			this.currentPickupForceAddButton.UseVisualStyleBackColor =  true;
			this.currentPickupForceAddButton.Click += new System.EventHandler(this.currentPickupForceAddButton_Click);
			// 
			// label3
			// 
			this.label3.AutoSize =  true;
			this.label3.Location =  new System.Drawing.Point(370, 35);
			this.label3.Name =  "label3";
			this.label3.TabIndex =  8;
			this.label3.Text =  "Gametype:";
			// 
			// currentPickupGametypesComboBox
			// 
			this.currentPickupGametypesComboBox.DropDownStyle =  System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currentPickupGametypesComboBox.FormattingEnabled =  true;
			this.currentPickupGametypesComboBox.Location =  new System.Drawing.Point(440, 32);
			this.currentPickupGametypesComboBox.Name =  "currentPickupGametypesComboBox";
			this.currentPickupGametypesComboBox.Size =  new System.Drawing.Size(150, 21);
			this.currentPickupGametypesComboBox.TabIndex =  9;
			this.currentPickupGametypesComboBox.SelectedIndexChanged += new System.EventHandler(this.currentPickupGametypesComboBox_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.AutoSize =  true;
			this.label4.Location =  new System.Drawing.Point(370, 62);
			this.label4.Name =  "label4";
			this.label4.TabIndex =  10;
			this.label4.Text =  "Map:";
			// 
			// currentPickupMapsComboBox
			// 
			this.currentPickupMapsComboBox.FormattingEnabled =  true;
			this.currentPickupMapsComboBox.Location =  new System.Drawing.Point(440, 59);
			this.currentPickupMapsComboBox.Name =  "currentPickupMapsComboBox";
			this.currentPickupMapsComboBox.Size =  new System.Drawing.Size(150, 21);
			this.currentPickupMapsComboBox.TabIndex =  11;
			// 
			// label5
			// 
			this.label5.AutoSize =  true;
			this.label5.Location =  new System.Drawing.Point(370, 89);
			this.label5.Name =  "label5";
			this.label5.TabIndex =  12;
			this.label5.Text =  "Server:";
			// 
			// currentPickupServersComboBox
			// 
			this.currentPickupServersComboBox.DropDownStyle =  System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currentPickupServersComboBox.FormattingEnabled =  true;
			this.currentPickupServersComboBox.Location =  new System.Drawing.Point(440, 86);
			this.currentPickupServersComboBox.Name =  "currentPickupServersComboBox";
			this.currentPickupServersComboBox.Size =  new System.Drawing.Size(150, 21);
			this.currentPickupServersComboBox.TabIndex =  13;
			// 
			// label6
			// 
			this.label6.AutoSize =  true;
			this.label6.Location =  new System.Drawing.Point(370, 116);
			this.label6.Name =  "label6";
			this.label6.TabIndex =  14;
			this.label6.Text =  "Owner:";
			// 
			// currentPickupOwnersComboBox
			// 
			this.currentPickupOwnersComboBox.DropDownStyle =  System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currentPickupOwnersComboBox.FormattingEnabled =  true;
			this.currentPickupOwnersComboBox.Location =  new System.Drawing.Point(440, 113);
			this.currentPickupOwnersComboBox.Name =  "currentPickupOwnersComboBox";
			this.currentPickupOwnersComboBox.Size =  new System.Drawing.Size(150, 21);
			this.currentPickupOwnersComboBox.TabIndex =  15;
			// 
			// currentPickupNewPickupButton
			// 
			this.currentPickupNewPickupButton.Location =  new System.Drawing.Point(440, 140);
			this.currentPickupNewPickupButton.Name =  "currentPickupNewPickupButton";
			this.currentPickupNewPickupButton.Size =  new System.Drawing.Size(150, 23);
			this.currentPickupNewPickupButton.TabIndex =  16;
			this.currentPickupNewPickupButton.Text =  "New pickup";
			this.currentPickupNewPickupButton.UseVisualStyleBackColor =  true;
			this.currentPickupNewPickupButton.Click += new System.EventHandler(this.currentPickupNewPickupButton_Click);
			// 
			// botSettingsTabPage
			// 
			this.botSettingsTabPage.Controls.Add(this.botSettingsOwnersModeCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsAllowMapvotesCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsMultipleMapvotesCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsAllowAddServersCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsBanBansCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsForceMapsCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsEnableFloodControlCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsAllowIPCommandCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsMessageOnJoinCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsNoticePlayersCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsNonOpsMakePickupCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsAutoReconnectCheckBox);
			this.botSettingsTabPage.Controls.Add(this.botSettingsSaveButton);
			this.botSettingsTabPage.Controls.Add(this.botSettingsPickupNoteEditBox);
			this.botSettingsTabPage.Controls.Add(this.label11);
			this.botSettingsTabPage.Controls.Add(this.botSettingsMapvoteTimeEditBox);
			this.botSettingsTabPage.Controls.Add(this.label10);
			this.botSettingsTabPage.Controls.Add(this.botSettingsPromoteWaitEditBox);
			this.botSettingsTabPage.Controls.Add(this.label9);
			this.botSettingsTabPage.Controls.Add(this.botSettingsMinimumWaitEditBox);
			this.botSettingsTabPage.Controls.Add(this.label8);
			this.botSettingsTabPage.Controls.Add(this.botSettingsPickupTimeoutEditBox);
			this.botSettingsTabPage.Controls.Add(this.label7);
			this.botSettingsTabPage.Controls.Add(this.botSettingsConnectButton);
			this.botSettingsTabPage.Controls.Add(this.botSettingsConnectionChangeButton);
			this.botSettingsTabPage.Controls.Add(this.botSettingsConnectionLabel);
			this.botSettingsTabPage.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.botSettingsTabPage.Location =  new System.Drawing.Point(4, 22);
			this.botSettingsTabPage.Name =  "botSettingsTabPage";
			this.botSettingsTabPage.Padding =  new System.Windows.Forms.Padding(3);
			this.botSettingsTabPage.Size =  new System.Drawing.Size(604, 294);
			this.botSettingsTabPage.TabIndex =  1;
			this.botSettingsTabPage.Text =  "Bot Settings";
			// 
			// botSettingsConnectionLabel
			// 
			this.botSettingsConnectionLabel.AutoSize =  true;
			this.botSettingsConnectionLabel.Location =  new System.Drawing.Point(8, 13);
			this.botSettingsConnectionLabel.Name =  "botSettingsConnectionLabel";
			this.botSettingsConnectionLabel.TabIndex =  0;
			this.botSettingsConnectionLabel.Text =  "(Not loaded)";
			// 
			// botSettingsConnectionChangeButton
			// 
			this.botSettingsConnectionChangeButton.Location =  new System.Drawing.Point(380, 8);
			this.botSettingsConnectionChangeButton.Name =  "botSettingsConnectionChangeButton";
			this.botSettingsConnectionChangeButton.Size =  new System.Drawing.Size(75, 23);
			this.botSettingsConnectionChangeButton.TabIndex =  1;
			this.botSettingsConnectionChangeButton.Text =  "Change";
			this.botSettingsConnectionChangeButton.UseVisualStyleBackColor =  true;
			this.botSettingsConnectionChangeButton.Click += new System.EventHandler(this.botSettingsConnectionChangeButton_Click);
			// 
			// botSettingsConnectButton
			// 
			this.botSettingsConnectButton.Location =  new System.Drawing.Point(461, 8);
			this.botSettingsConnectButton.Name =  "botSettingsConnectButton";
			this.botSettingsConnectButton.Size =  new System.Drawing.Size(134, 23);
			this.botSettingsConnectButton.TabIndex =  2;
			this.botSettingsConnectButton.Text =  "Connect";
			this.botSettingsConnectButton.UseVisualStyleBackColor =  true;
			this.botSettingsConnectButton.Click += new System.EventHandler(this.botSettingsConnectButton_Click);
			// 
			// label7
			// 
			this.label7.AutoSize =  true;
			this.label7.Location =  new System.Drawing.Point(8, 47);
			this.label7.Name =  "label7";
			this.label7.TabIndex =  3;
			this.label7.Text =  "Pickup timeout:";
			// 
			// botSettingsPickupTimeoutEditBox
			// 
			this.botSettingsPickupTimeoutEditBox.Location =  new System.Drawing.Point(110, 44);
			this.botSettingsPickupTimeoutEditBox.Name =  "botSettingsPickupTimeoutEditBox";
			this.botSettingsPickupTimeoutEditBox.Size =  new System.Drawing.Size(200, 20);
			this.botSettingsPickupTimeoutEditBox.TabIndex =  4;
			// 
			// label8
			// 
			this.label8.AutoSize =  true;
			this.label8.Location =  new System.Drawing.Point(8, 73);
			this.label8.Name =  "label8";
			this.label8.TabIndex =  5;
			this.label8.Text =  "Minimum wait:";
			// 
			// botSettingsMinimumWaitEditBox
			// 
			this.botSettingsMinimumWaitEditBox.Location =  new System.Drawing.Point(110, 70);
			this.botSettingsMinimumWaitEditBox.Name =  "botSettingsMinimumWaitEditBox";
			this.botSettingsMinimumWaitEditBox.Size =  new System.Drawing.Size(200, 20);
			this.botSettingsMinimumWaitEditBox.TabIndex =  6;
			// 
			// label9
			// 
			this.label9.AutoSize =  true;
			this.label9.Location =  new System.Drawing.Point(8, 99);
			this.label9.Name =  "label9";
			this.label9.TabIndex =  7;
			this.label9.Text =  "Promote wait:";
			// 
			// botSettingsPromoteWaitEditBox
			// 
			this.botSettingsPromoteWaitEditBox.Location =  new System.Drawing.Point(110, 96);
			this.botSettingsPromoteWaitEditBox.Name =  "botSettingsPromoteWaitEditBox";
			this.botSettingsPromoteWaitEditBox.Size =  new System.Drawing.Size(200, 20);
			this.botSettingsPromoteWaitEditBox.TabIndex =  8;
			// 
			// label10
			// 
			this.label10.AutoSize =  true;
			this.label10.Location =  new System.Drawing.Point(8, 125);
			this.label10.Name =  "label10";
			this.label10.TabIndex =  9;
			this.label10.Text =  "Mapvote time:";
			// 
			// botSettingsMapvoteTimeEditBox
			// 
			this.botSettingsMapvoteTimeEditBox.Location =  new System.Drawing.Point(110, 122);
			this.botSettingsMapvoteTimeEditBox.Name =  "botSettingsMapvoteTimeEditBox";
			this.botSettingsMapvoteTimeEditBox.Size =  new System.Drawing.Size(200, 20);
			this.botSettingsMapvoteTimeEditBox.TabIndex =  10;
			// 
			// label11
			// 
			this.label11.AutoSize =  true;
			this.label11.Location =  new System.Drawing.Point(8, 151);
			this.label11.Name =  "label11";
			this.label11.TabIndex =  11;
			this.label11.Text =  "Pickup note:";
			// 
			// botSettingsPickupNoteEditBox
			// 
			this.botSettingsPickupNoteEditBox.Location =  new System.Drawing.Point(110, 148);
			this.botSettingsPickupNoteEditBox.Name =  "botSettingsPickupNoteEditBox";
			this.botSettingsPickupNoteEditBox.Size =  new System.Drawing.Size(200, 20);
			this.botSettingsPickupNoteEditBox.TabIndex =  12;
			// 
			// botSettingsSaveButton
			// 
			this.botSettingsSaveButton.Location =  new System.Drawing.Point(110, 174);
			this.botSettingsSaveButton.Name =  "botSettingsSaveButton";
			this.botSettingsSaveButton.Size =  new System.Drawing.Size(134, 23);
			this.botSettingsSaveButton.TabIndex =  13;
			this.botSettingsSaveButton.Text =  "Save settings";
			this.botSettingsSaveButton.UseVisualStyleBackColor =  true;
			this.botSettingsSaveButton.Click += new System.EventHandler(this.botSettingsSaveButton_Click);
			// 
			// botSettingsAutoReconnectCheckBox
			// 
			this.botSettingsAutoReconnectCheckBox.AutoSize =  true;
			this.botSettingsAutoReconnectCheckBox.Location =  new System.Drawing.Point(330, 44);
			this.botSettingsAutoReconnectCheckBox.Name =  "botSettingsAutoReconnectCheckBox";
			this.botSettingsAutoReconnectCheckBox.TabIndex =  14;
			this.botSettingsAutoReconnectCheckBox.Text =  "Reconnect automatically";
			this.botSettingsAutoReconnectCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsNonOpsMakePickupCheckBox
			// 
			this.botSettingsNonOpsMakePickupCheckBox.AutoSize =  true;
			this.botSettingsNonOpsMakePickupCheckBox.Location =  new System.Drawing.Point(330, 64);
			this.botSettingsNonOpsMakePickupCheckBox.Name =  "botSettingsNonOpsMakePickupCheckBox";
			this.botSettingsNonOpsMakePickupCheckBox.TabIndex =  15;
			this.botSettingsNonOpsMakePickupCheckBox.Text =  "Non-ops may start pickups";
			this.botSettingsNonOpsMakePickupCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsNoticePlayersCheckBox
			// 
			this.botSettingsNoticePlayersCheckBox.AutoSize =  true;
			this.botSettingsNoticePlayersCheckBox.Location =  new System.Drawing.Point(330, 84);
			this.botSettingsNoticePlayersCheckBox.Name =  "botSettingsNoticePlayersCheckBox";
			this.botSettingsNoticePlayersCheckBox.TabIndex =  16;
			this.botSettingsNoticePlayersCheckBox.Text =  "Notice players instead of messaging";
			this.botSettingsNoticePlayersCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsMessageOnJoinCheckBox
			// 
			this.botSettingsMessageOnJoinCheckBox.AutoSize =  true;
			this.botSettingsMessageOnJoinCheckBox.Location =  new System.Drawing.Point(330, 104);
			this.botSettingsMessageOnJoinCheckBox.Name =  "botSettingsMessageOnJoinCheckBox";
			this.botSettingsMessageOnJoinCheckBox.TabIndex =  17;
			this.botSettingsMessageOnJoinCheckBox.Text =  "Message joining players";
			this.botSettingsMessageOnJoinCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsAllowIPCommandCheckBox
			// 
			this.botSettingsAllowIPCommandCheckBox.AutoSize =  true;
			this.botSettingsAllowIPCommandCheckBox.Location =  new System.Drawing.Point(330, 124);
			this.botSettingsAllowIPCommandCheckBox.Name =  "botSettingsAllowIPCommandCheckBox";
			this.botSettingsAllowIPCommandCheckBox.TabIndex =  18;
			this.botSettingsAllowIPCommandCheckBox.Text =  "Allow the !ip command";
			this.botSettingsAllowIPCommandCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsEnableFloodControlCheckBox
			// 
			this.botSettingsEnableFloodControlCheckBox.AutoSize =  true;
			this.botSettingsEnableFloodControlCheckBox.Location =  new System.Drawing.Point(330, 144);
			this.botSettingsEnableFloodControlCheckBox.Name =  "botSettingsEnableFloodControlCheckBox";
			this.botSettingsEnableFloodControlCheckBox.TabIndex =  19;
			this.botSettingsEnableFloodControlCheckBox.Text =  "Enable flood control";
			this.botSettingsEnableFloodControlCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsForceMapsCheckBox
			// 
			this.botSettingsForceMapsCheckBox.AutoSize =  true;
			this.botSettingsForceMapsCheckBox.Location =  new System.Drawing.Point(330, 164);
			this.botSettingsForceMapsCheckBox.Name =  "botSettingsForceMapsCheckBox";
			this.botSettingsForceMapsCheckBox.TabIndex =  20;
			this.botSettingsForceMapsCheckBox.Text =  "Force maps from the maplist";
			this.botSettingsForceMapsCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsBanBansCheckBox
			// 
			this.botSettingsBanBansCheckBox.AutoSize =  true;
			this.botSettingsBanBansCheckBox.Location =  new System.Drawing.Point(330, 184);
			this.botSettingsBanBansCheckBox.Name =  "botSettingsBanBansCheckBox";
			this.botSettingsBanBansCheckBox.TabIndex =  21;
			this.botSettingsBanBansCheckBox.Text =  "Channel-ban banned players";
			this.botSettingsBanBansCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsAllowAddServersCheckBox
			// 
			this.botSettingsAllowAddServersCheckBox.AutoSize =  true;
			this.botSettingsAllowAddServersCheckBox.Location =  new System.Drawing.Point(330, 204);
			this.botSettingsAllowAddServersCheckBox.Name =  "botSettingsAllowAddServersCheckBox";
			this.botSettingsAllowAddServersCheckBox.TabIndex =  22;
			this.botSettingsAllowAddServersCheckBox.Text =  "Allow !addserver";
			this.botSettingsAllowAddServersCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsMultipleMapvotesCheckBox
			// 
			this.botSettingsMultipleMapvotesCheckBox.AutoSize =  true;
			this.botSettingsMultipleMapvotesCheckBox.Location =  new System.Drawing.Point(330, 224);
			this.botSettingsMultipleMapvotesCheckBox.Name =  "botSettingsMultipleMapvotesCheckBox";
			this.botSettingsMultipleMapvotesCheckBox.TabIndex =  23;
			this.botSettingsMultipleMapvotesCheckBox.Text =  "Allow multiple mapvotes";
			this.botSettingsMultipleMapvotesCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsAllowMapvotesCheckBox
			// 
			this.botSettingsAllowMapvotesCheckBox.AutoSize =  true;
			this.botSettingsAllowMapvotesCheckBox.Location =  new System.Drawing.Point(330, 244);
			this.botSettingsAllowMapvotesCheckBox.Name =  "botSettingsAllowMapvotesCheckBox";
			this.botSettingsAllowMapvotesCheckBox.TabIndex =  24;
			this.botSettingsAllowMapvotesCheckBox.Text =  "Allow mapvotes";
			this.botSettingsAllowMapvotesCheckBox.UseVisualStyleBackColor =  true;
			// 
			// botSettingsOwnersModeCheckBox
			// 
			this.botSettingsOwnersModeCheckBox.AutoSize =  true;
			this.botSettingsOwnersModeCheckBox.Location =  new System.Drawing.Point(330, 264);
			this.botSettingsOwnersModeCheckBox.Name =  "botSettingsOwnersModeCheckBox";
			this.botSettingsOwnersModeCheckBox.TabIndex =  25;
			this.botSettingsOwnersModeCheckBox.Text =  "Owners mode";
			this.botSettingsOwnersModeCheckBox.UseVisualStyleBackColor =  true;
			// 
			// gametypesTabPage
			// 
			this.gametypesTabPage.Controls.Add(this.gametypesDeleteButton);
			this.gametypesTabPage.Controls.Add(this.gametypesList);
			this.gametypesTabPage.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.gametypesTabPage.Location =  new System.Drawing.Point(4, 22);
			this.gametypesTabPage.Name =  "gametypesTabPage";
			this.gametypesTabPage.Padding =  new System.Windows.Forms.Padding(3);
			this.gametypesTabPage.Size =  new System.Drawing.Size(604, 294);
			this.gametypesTabPage.TabIndex =  2;
			this.gametypesTabPage.Text =  "Gametypes";
			// 
			// gametypesList
			// 
			this.gametypesList.FormattingEnabled =  true;
			this.gametypesList.Location =  new System.Drawing.Point(8, 8);
			this.gametypesList.Name =  "gametypesList";
			this.gametypesList.Size =  new System.Drawing.Size(300, 264);
			this.gametypesList.TabIndex =  0;
			// 
			// gametypesDeleteButton
			// 
			this.gametypesDeleteButton.Location =  new System.Drawing.Point(316, 8);
			this.gametypesDeleteButton.Name =  "gametypesDeleteButton";
			this.gametypesDeleteButton.Size =  new System.Drawing.Size(100, 23);
			this.gametypesDeleteButton.TabIndex =  1;
			this.gametypesDeleteButton.Text =  "Delete";
			this.gametypesDeleteButton.UseVisualStyleBackColor =  true;
			this.gametypesDeleteButton.Click += new System.EventHandler(this.gametypesDeleteButton_Click);
			// 
			// serversTabPage
			// 
			this.serversTabPage.Controls.Add(this.serversDeleteButton);
			this.serversTabPage.Controls.Add(this.serversEditButton);
			this.serversTabPage.Controls.Add(this.serversAddButton);
			this.serversTabPage.Controls.Add(this.serversList);
			this.serversTabPage.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.serversTabPage.Location =  new System.Drawing.Point(4, 22);
			this.serversTabPage.Name =  "serversTabPage";
			this.serversTabPage.Padding =  new System.Windows.Forms.Padding(3);
			this.serversTabPage.Size =  new System.Drawing.Size(604, 294);
			this.serversTabPage.TabIndex =  3;
			this.serversTabPage.Text =  "Servers";
			// 
			// serversList
			// 
			this.serversList.FormattingEnabled =  true;
			this.serversList.Location =  new System.Drawing.Point(8, 8);
			this.serversList.Name =  "serversList";
			this.serversList.Size =  new System.Drawing.Size(300, 264);
			this.serversList.TabIndex =  0;
			// 
			// serversAddButton
			// 
			this.serversAddButton.Location =  new System.Drawing.Point(316, 8);
			this.serversAddButton.Name =  "serversAddButton";
			this.serversAddButton.Size =  new System.Drawing.Size(100, 23);
			this.serversAddButton.TabIndex =  1;
			this.serversAddButton.Text =  "Add";
			this.serversAddButton.UseVisualStyleBackColor =  true;
			this.serversAddButton.Click += new System.EventHandler(this.serversAddButton_Click);
			// 
			// serversEditButton
			// 
			this.serversEditButton.Location =  new System.Drawing.Point(316, 37);
			this.serversEditButton.Name =  "serversEditButton";
			this.serversEditButton.Size =  new System.Drawing.Size(100, 23);
			this.serversEditButton.TabIndex =  2;
			this.serversEditButton.Text =  "Edit";
			this.serversEditButton.UseVisualStyleBackColor =  true;
			this.serversEditButton.Click += new System.EventHandler(this.serversEditButton_Click);
			// 
			// serversDeleteButton
			// 
			this.serversDeleteButton.Location =  new System.Drawing.Point(316, 66);
			this.serversDeleteButton.Name =  "serversDeleteButton";
			this.serversDeleteButton.Size =  new System.Drawing.Size(100, 23);
			this.serversDeleteButton.TabIndex =  3;
			this.serversDeleteButton.Text =  "Delete";
			this.serversDeleteButton.UseVisualStyleBackColor =  true;
			this.serversDeleteButton.Click += new System.EventHandler(this.serversDeleteButton_Click);
			// 
			// bansTabPage
			// 
			this.bansTabPage.Controls.Add(this.bansList);
			this.bansTabPage.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.bansTabPage.Location =  new System.Drawing.Point(4, 22);
			this.bansTabPage.Name =  "bansTabPage";
			this.bansTabPage.Padding =  new System.Windows.Forms.Padding(3);
			this.bansTabPage.Size =  new System.Drawing.Size(604, 294);
			this.bansTabPage.TabIndex =  4;
			this.bansTabPage.Text =  "Bans";
			// 
			// bansList
			// 
			this.bansList.FormattingEnabled =  true;
			this.bansList.Location =  new System.Drawing.Point(8, 8);
			this.bansList.Name =  "bansList";
			this.bansList.Size =  new System.Drawing.Size(588, 264);
			this.bansList.TabIndex =  0;
			// 
			// statusWindow
			// 
			this.statusWindow.Location =  new System.Drawing.Point(12, 338);
			this.statusWindow.Name =  "statusWindow";
			this.statusWindow.Multiline =  true;
			this.statusWindow.ReadOnly =  true;
			this.statusWindow.ScrollBars =  System.Windows.Forms.ScrollBars.Vertical;
			this.statusWindow.Size =  new System.Drawing.Size(612, 160);
			this.statusWindow.TabIndex =  1;
			// 
			// showRaws
			// 
			this.showRaws.AutoSize =  true;
			this.showRaws.Location =  new System.Drawing.Point(12, 504);
			this.showRaws.Name =  "showRaws";
			this.showRaws.TabIndex =  2;
			this.showRaws.Text =  "Show raws";
			this.showRaws.UseVisualStyleBackColor =  true;
			// 
			// mainForm
			// 
			this.AutoScaleDimensions =  new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode =  System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor =  System.Drawing.Color.LightSteelBlue;
			this.ClientSize =  new System.Drawing.Size(636, 530);
			this.Controls.Add(this.showRaws);
			this.Controls.Add(this.statusWindow);
			this.Controls.Add(this.mainTabControl);
			this.Name =  "mainForm";
			this.Text =  "Pickup Bot";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mainForm_FormClosing);
			this.mainTabControl.ResumeLayout(false);
			this.currentPickupTabPage.ResumeLayout(false);
			this.currentPickupTabPage.PerformLayout();
			this.botSettingsTabPage.ResumeLayout(false);
			this.botSettingsTabPage.PerformLayout();
			this.gametypesTabPage.ResumeLayout(false);
			this.gametypesTabPage.PerformLayout();
			this.serversTabPage.ResumeLayout(false);
			this.serversTabPage.PerformLayout();
			this.bansTabPage.ResumeLayout(false);
			this.bansTabPage.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		private TabControl mainTabControl;
		private TabPage currentPickupTabPage;
		private TabPage botSettingsTabPage;
		private TabPage gametypesTabPage;
		private TabPage serversTabPage;
		private TabPage bansTabPage;
		public Label currentPickupcurrentPickupLabel;
		private Label label1;
		public ListBox currentPickupCurrentPlayersListBox;
		private Label label2;
		public ListBox currentPickupNotCurrentPlayersListBox;
		public Button currentPickupForceRemoveButton;
		public ComboBox currentPickupForceAddNotCurrentPositionDropDown;
		public Button currentPickupForceAddButton;
		private Label label3;
		public ComboBox currentPickupGametypesComboBox;
		private Label label4;
		public ComboBox currentPickupMapsComboBox;
		private Label label5;
		public ComboBox currentPickupServersComboBox;
		private Label label6;
		public ComboBox currentPickupOwnersComboBox;
		public Button currentPickupNewPickupButton;
		public Label botSettingsConnectionLabel;
		public Button botSettingsConnectionChangeButton;
		public Button botSettingsConnectButton;
		private Label label7;
		public TextBox botSettingsPickupTimeoutEditBox;
		private Label label8;
		public TextBox botSettingsMinimumWaitEditBox;
		private Label label9;
		public TextBox botSettingsPromoteWaitEditBox;
		private Label label10;
		public TextBox botSettingsMapvoteTimeEditBox;
		private Label label11;
		public TextBox botSettingsPickupNoteEditBox;
		public Button botSettingsSaveButton;
		public CheckBox botSettingsAutoReconnectCheckBox;
		public CheckBox botSettingsNonOpsMakePickupCheckBox;
		public CheckBox botSettingsNoticePlayersCheckBox;
		public CheckBox botSettingsMessageOnJoinCheckBox;
		public CheckBox botSettingsAllowIPCommandCheckBox;
		public CheckBox botSettingsEnableFloodControlCheckBox;
		public CheckBox botSettingsForceMapsCheckBox;
		public CheckBox botSettingsBanBansCheckBox;
		public CheckBox botSettingsAllowAddServersCheckBox;
		public CheckBox botSettingsMultipleMapvotesCheckBox;
		public CheckBox botSettingsAllowMapvotesCheckBox;
		public CheckBox botSettingsOwnersModeCheckBox;
		public ListBox gametypesList;
		public Button gametypesDeleteButton;
		public ListBox serversList;
		public Button serversAddButton;
		public Button serversEditButton;
		public Button serversDeleteButton;
		public ListBox bansList;
		public TextBox statusWindow;
		public CheckBox showRaws;
		
		/// <summary>
		/// The handle is made at once: the IRC thread writes to the status window before
		/// Application.Run shows the form.
		/// </summary>
		public mainForm()
		{
			InitializeComponent();
			CreateHandle();
		}
		
		void mainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Runs on every close request, before the form is disposed, so the connection thread
			// is torn down from the UI side.
			Program.DestroyConThread();
		}
		
		void botSettingsConnectButton_Click(object sender, EventArgs e)
		{
			Program.Connect();
		}
		
		void botSettingsConnectionChangeButton_Click(object sender, EventArgs e)
		{
			// The dialog reads Program's current connection values in its constructor, so it
			// always opens with fresh data. ShowDialog blocks this handler until the dialog
			// closes.
			new ConnectionEditForm().ShowDialog(this);
		}
		
		void botSettingsSaveButton_Click(object sender, EventArgs e)
		{
			// Every value is stored as a string under the "main" section. Check boxes are stored
			// through bool.ToString, so they become "True" or "False".
			Program.settings["main"]["pickuptimeout"] = botSettingsPickupTimeoutEditBox.Text;
			Program.settings["main"]["minimumwait"] = botSettingsMinimumWaitEditBox.Text;
			Program.settings["main"]["promotewait"] = botSettingsPromoteWaitEditBox.Text;
			Program.settings["main"]["mapvotetime"] = botSettingsMapvoteTimeEditBox.Text;
			Program.settings["main"]["pickupnote"] = botSettingsPickupNoteEditBox.Text;
			Program.settings["main"]["autoreconnect"] = botSettingsAutoReconnectCheckBox.Checked.ToString();
			Program.settings["main"]["nonopsmakepickup"] = botSettingsNonOpsMakePickupCheckBox.Checked.ToString();
			Program.settings["main"]["noticeplayers"] = botSettingsNoticePlayersCheckBox.Checked.ToString();
			Program.settings["main"]["messageonjoin"] = botSettingsMessageOnJoinCheckBox.Checked.ToString();
			Program.settings["main"]["allowipcommand"] = botSettingsAllowIPCommandCheckBox.Checked.ToString();
			Program.settings["main"]["usetopics"] = botSettingsEnableFloodControlCheckBox.Checked.ToString();
			Program.settings["main"]["forcemaps"] = botSettingsForceMapsCheckBox.Checked.ToString();
			Program.settings["main"]["banbans"] = botSettingsBanBansCheckBox.Checked.ToString();
			Program.settings["main"]["allowaddservers"] = botSettingsAllowAddServersCheckBox.Checked.ToString();
			Program.settings["main"]["multiplemapvotes"] = botSettingsMultipleMapvotesCheckBox.Checked.ToString();
			Program.settings["main"]["allowmapvotes"] = botSettingsAllowMapvotesCheckBox.Checked.ToString();
			Program.settings["main"]["ownersmode"] = botSettingsOwnersModeCheckBox.Checked.ToString();
			// The file is saved only after all the keys above are set. UpdateSettingsPage then
			// runs so the page reflects the stored values.
			Program.parser.SaveFile("settings.ini", Program.settings);
			Program.UpdateSettingsPage();
		}
		
		void gametypesDeleteButton_Click(object sender, EventArgs e)
		{
			Gametype gt = (Gametype)gametypesList.SelectedItem;
			if (gt == null) return;
			// The section is removed from the INI data first so the saved gametypes.ini no longer
			// has it. The in-memory gametype is removed only after that.
			Program.gametypes.Sections.RemoveSection(gt.name);
			Program.parser.SaveFile("gametypes.ini", Program.gametypes);
			Program.RemoveGametype(gt);
		}
		
		void serversAddButton_Click(object sender, EventArgs e)
		{
			ServerEditForm form = new ServerEditForm();
			// Unlike Edit, Add builds the dialog with no server, fills no fields and calls
			// EnableGametypesEdit before showing it.
			form.EnableGametypesEdit();
			form.ShowDialog(this);
		}
		
		void serversEditButton_Click(object sender, EventArgs e)
		{
			Server srv = (Server)serversList.SelectedItem;
			if (srv == null) return;
			// The dialog takes the selected server by reference. Its fields are then filled here
			// from that same server before the dialog is shown.
			ServerEditForm form = new ServerEditForm(ref srv);
			form.serverNameEditBox.Text = srv.name;
			form.serverAddressEditBox.Text = srv.address;
			form.serverPasswordEditBox.Text = srv.pass;
			form.adminApprovedCheckBox.Checked = srv.adminApproved;
			// Gametypes are matched by their ToString text, which is the gametype name. If the
			// list holds "ctf" and gametypesArray contains "ctf", that row starts selected.
			for (int i = 0; i < form.gametypesListBox.Items.Count; i++)
			{
				if (srv.gametypesArray.Contains(form.gametypesListBox.Items[i].ToString())) form.gametypesListBox.SetSelected(i, true);
			}
			form.ShowDialog(this);
		}
		
		void serversDeleteButton_Click(object sender, EventArgs e)
		{
			Server srv = (Server)serversList.SelectedItem;
			if (srv == null) return;
			// Removal is left entirely to Server.Destroy; this handler does not change serversList
			// itself.
			srv.Destroy();
		}
		
		void currentPickupGametypesComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Fires on every selection change, including changes made in code, and refreshes the
			// current-pickup controls through Program.
			Program.UpdateCurrentPickupExceptGametypesBox();
		}
		
		void currentPickupNewPickupButton_Click(object sender, EventArgs e)
		{
			// A gametype, a server and an owner must all be chosen. The map may be left blank.
			if (currentPickupGametypesComboBox.SelectedItem == null || currentPickupServersComboBox.SelectedItem == null || currentPickupOwnersComboBox.SelectedItem == null) return;
			string[] parameters = { "new", currentPickupGametypesComboBox.SelectedItem.ToString(), currentPickupServersComboBox.SelectedItem.ToString(), currentPickupMapsComboBox.Text };
			// With no map, {"new", "gt", "srv", ""} is cut to its first three items, {"new", "gt",
			// "srv"}, so no empty map argument is passed.
			if (currentPickupMapsComboBox.Text == "") parameters = parameters.Take(3).ToArray();
			Player owner = (Player)currentPickupOwnersComboBox.SelectedItem;
			// The command runs under the chosen owner's nick in the connection's first channel.
			// With no channels, indexing [0] throws.
			Program.Command_New(parameters, true, new IrcEventArgsClone(owner.nick, Program.mainCon.GetChannels()[0]));
		}
		
		void currentPickupForceAddButton_Click(object sender, EventArgs e)
		{
			Player player = (Player)currentPickupNotCurrentPlayersListBox.SelectedItem;
			PositionStruct position = (PositionStruct)currentPickupForceAddNotCurrentPositionDropDown.SelectedItem;
			if (player == null || position == null) return;
			// Unlike New pickup, force add runs under the bot's own nick (Program.nick), not the
			// nick of a selected player.
			Program.Command_Forceadd(new string[] { "forceadd", player.nick, position.position }, true, new IrcEventArgsClone(Program.nick, Program.mainCon.GetChannels()[0]));
		}
		
		void currentPickupForceRemoveButton_Click(object sender, EventArgs e)
		{
			Player player = (Player)currentPickupCurrentPlayersListBox.SelectedItem;
			if (player == null) return;
			Program.Command_Forcerem(new string[] { "forcerem", player.nick }, true, new IrcEventArgsClone(Program.nick, Program.mainCon.GetChannels()[0]));
		}
	}
}
