/*
 * Drives the bot's window the way a user would and checks three things after each action: the ini
 * files in the bot's temporary folder, the window's own lists and labels, and what the IRC players
 * hear. Every read or change of a control goes through bot.UI, Press or Click, so it runs on the
 * window's thread. A dialog is opened with Press, which returns at once; it is then found with
 * Dialog, filled and saved, and only after that is the Press result awaited. All tests share one
 * Bot fixture, so a test that changes settings, servers or bans puts them back before it ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BattleBot3.Tests
{
	public class WindowTests : BotTest
	{
		public WindowTests(Bot bot) : base(bot) { }

		/// <summary>
		/// Reads the items on the window's thread as their ToString text, so tests compare lists by
		/// what the user sees.
		/// </summary>
		string[] Items(ListBox list)
		{
			return bot.UI(() => list.Items.Cast<object>().Select(item => item.ToString()).ToArray());
		}

		// The window opens with the welcome line and the ini files' contents.
		[Fact]
		public void StartShowsWelcomeSettingsGametypesServersAndBans()
		{
			Assert.Contains("Welcome to BattleBot v3.4", bot.UI(() => bot.Form.statusWindow.Text));
			// The expected note is read fresh from settings.ini in the bot's folder, so the box
			// must show what the file holds.
			Assert.Equal(bot.Ini("settings.ini")["main"]["pickupnote"], bot.UI(() => bot.Form.botSettingsPickupNoteEditBox.Text));
			// Assert.Equal on arrays also checks order, so the list must hold exactly these two
			// gametypes in this order.
			Assert.Equal(new[] { "CTF", "TDM" }, Items(bot.Form.gametypesList));
			Assert.Contains("Local", Items(bot.Form.serversList));
		}

		// Disconnect quits and frees the Change button; the dialog saves the
		// connection into settings.ini and the label; Connect joins again.
		[Fact]
		public void DisconnectChangeConnectionAndConnectAgain()
		{
			// Pressed while connected, this button disconnects, and the op's client sees the bot's
			// QUIT.
			bot.Click(bot.Form.botSettingsConnectButton);
			op.Wait(":PickupBot!~PickupBot@127.0.0.1 QUIT");
			// The button text and the Change button's state are polled, because they change only
			// after the quit has been handled.
			Bot.Until(() => bot.UI(() => bot.Form.botSettingsConnectButton.Text == "Connect" && bot.Form.botSettingsConnectionChangeButton.Enabled));
			// Press is used here because the dialog would block a Click's wait until the dialog
			// closed.
			IAsyncResult shown = bot.Press(bot.Form.botSettingsConnectionChangeButton);
			ConnectionEditForm dialog = (ConnectionEditForm)bot.Dialog(form => form is ConnectionEditForm);
			Assert.Equal("127.0.0.1:6667", bot.UI(() => dialog.serverEditBox.Text));
			bot.UI(() => { dialog.nickEditBox.Text = "PickBot2"; dialog.qauthEditBox.Text = "Q"; });
			Bot.Done(bot.Press(dialog.saveConnectionButton));
			// This only completes once saving has also closed the dialog.
			Bot.Done(shown);
			Assert.Equal("PickBot2", bot.Ini("settings.ini")["main"]["nick"]);
			Assert.Equal("Q", bot.Ini("settings.ini")["main"]["qauth"]);
			Assert.Equal("PickBot2 on 127.0.0.1, 1 channel[s]", bot.UI(() => bot.Form.botSettingsConnectionLabel.Text));
			// Sets the connection back to PickupBot, because bot.Connect waits for ":PickupBot!"
			// and later tests rely on that nick.
			Program.EditConnectionSettings("PickupBot", "127.0.0.1:6667", "", "", "#pickup");
			bot.Connect();
			Assert.Equal("Disconnect", bot.UI(() => bot.Form.botSettingsConnectButton.Text));
			// While connected, the Change button is disabled again.
			Assert.False(bot.UI(() => bot.Form.botSettingsConnectionChangeButton.Enabled));
		}

		// Save settings writes the boxes into settings.ini [main], and the bot obeys them.
		[Fact]
		public void SaveSettingsWritesIniAndBotObeysThem()
		{
			// The original note is kept so it can be saved back at the end for the tests that
			// follow.
			string note = bot.UI(() => bot.Form.botSettingsPickupNoteEditBox.Text);
			bot.UI(() =>
			{
				bot.Form.botSettingsPickupNoteEditBox.Text = "Play fair";
				bot.Form.botSettingsNonOpsMakePickupCheckBox.Checked = false;
				bot.Form.botSettingsEnableFloodControlCheckBox.Checked = false;
			});
			bot.Click(bot.Form.botSettingsSaveButton);
			IniParser.Model.IniData file = bot.Ini("settings.ini");
			Assert.Equal("Play fair", file["main"]["pickupnote"]);
			Assert.Equal("False", file["main"]["nonopsmakepickup"]);
			Assert.Equal("False", file["main"]["usetopics"]);
			p2.Say("!new CTF Local");
			// p2 is not an op, so once non-ops may no longer make pickups, p2 is refused.
			p2.Wait("p2: Only channel admins can do that.");
			// Restoring the boxes and saving again puts settings.ini back as well, since BotTest's
			// baseline resets only the in-memory settings.
			bot.UI(() =>
			{
				bot.Form.botSettingsPickupNoteEditBox.Text = note;
				bot.Form.botSettingsNonOpsMakePickupCheckBox.Checked = true;
				bot.Form.botSettingsEnableFloodControlCheckBox.Checked = true;
			});
			bot.Click(bot.Form.botSettingsSaveButton);
		}

		/// <summary>
		/// Press, wait for the dialog, fill it on the window's thread, save, and then wait for both
		/// presses to finish.
		/// </summary>
		ServerEditForm EditServer(Button button, Action<ServerEditForm> fill)
		{
			IAsyncResult shown = bot.Press(button);
			ServerEditForm dialog = (ServerEditForm)bot.Dialog(form => form is ServerEditForm);
			bot.UI(() => fill(dialog));
			Bot.Done(bot.Press(dialog.saveServerButton));
			Bot.Done(shown);
			return dialog;
		}

		// The Servers tab adds, edits and deletes servers; servers.ini and the list follow.
		[Fact]
		public void ServersTabAddsEditsAndDeletesServers()
		{
			EditServer(bot.Form.serversAddButton, dialog =>
			{
				dialog.serverNameEditBox.Text = "Second";
				dialog.serverAddressEditBox.Text = "127.0.0.1:27961";
				// Index 0 is the first gametype, which the ini check below expects to be CTF.
				dialog.gametypesListBox.SelectedIndex = 0;
			});
			Assert.Equal("CTF", bot.Ini("servers.ini")["Second"]["gametypes"]);
			Assert.Contains("Second", Items(bot.Form.serversList));

			string shownAddress = null;
			// The list holds the objects from Program.serversList, so a server is selected by
			// finding its object by name.
			bot.UI(() => bot.Form.serversList.SelectedItem = Program.serversList.First(server => server.name == "Second"));
			EditServer(bot.Form.serversEditButton, dialog =>
			{
				shownAddress = dialog.serverAddressEditBox.Text;
				dialog.serverAddressEditBox.Text = "127.0.0.1:27962";
			});
			// The edit dialog opens filled with the stored address.
			Assert.Equal("127.0.0.1:27961", shownAddress);
			Assert.Equal("127.0.0.1:27962", bot.Ini("servers.ini")["Second"]["address"]);
			// Editing only the address leaves the gametypes as they were.
			Assert.Equal("CTF", bot.Ini("servers.ini")["Second"]["gametypes"]);

			// A rename to another server's name is refused with an error box; neither changes.
			bot.UI(() => bot.Form.serversList.SelectedItem = Program.serversList.First(server => server.name == "Second"));
			IAsyncResult shown = bot.Press(bot.Form.serversEditButton);
			ServerEditForm rename = (ServerEditForm)bot.Dialog(form => form is ServerEditForm);
			bot.UI(() => rename.serverNameEditBox.Text = "Local");
			IAsyncResult saved = bot.Press(rename.saveServerButton);
			// The error box is modal over the save press, so it must be closed before Done(saved)
			// can return; Done(shown) then also needs the edit dialog to have closed.
			Form error = bot.Dialog(form => form.Text == "BattleBot v3 Error");
			bot.UI(() => error.Close());
			Bot.Done(saved);
			Bot.Done(shown);
			Assert.Equal("127.0.0.1:27960", bot.Ini("servers.ini")["Local"]["address"]);
			Assert.Equal("127.0.0.1:27962", bot.Ini("servers.ini")["Second"]["address"]);

			bot.UI(() => bot.Form.serversList.SelectedItem = Program.serversList.First(server => server.name == "Second"));
			// Click waits for the handler, so the delete must finish without opening any dialog.
			bot.Click(bot.Form.serversDeleteButton);
			Assert.False(bot.Ini("servers.ini").Sections.ContainsSection("Second"));
			Assert.DoesNotContain("Second", Items(bot.Form.serversList));
		}

		// The server dialog's checks: a name with a character other than a letter, digit or
		// underscore, and an empty address, are refused with an error box.
		[Fact]
		public void ServerEditFormRefusesBadNameAndEmptyAddress()
		{
			IAsyncResult shown = bot.Press(bot.Form.serversAddButton);
			ServerEditForm dialog = (ServerEditForm)bot.Dialog(form => form is ServerEditForm);
			// Each entry is a name and an address. The same dialog is reused, so it stays open
			// after a refused save.
			foreach (string[] entry in new[] { new[] { "bad-name", "127.0.0.1:1" }, new[] { "Good_1", "" } })
			{
				bot.UI(() => { dialog.serverNameEditBox.Text = entry[0]; dialog.serverAddressEditBox.Text = entry[1]; });
				IAsyncResult saved = bot.Press(dialog.saveServerButton);
				Form error = bot.Dialog(form => form.Text == "BattleBot v3 Error");
				bot.UI(() => error.Close());
				Bot.Done(saved);
			}
			// The dialog is closed without saving, which lets Done(shown) return.
			bot.UI(() => dialog.Close());
			Bot.Done(shown);
			// Neither refused entry reached servers.ini.
			Assert.Equal(new[] { "Local" }, bot.Ini("servers.ini").Sections.Select(section => section.SectionName).ToArray());
		}

		// Deleting a gametype takes it out of gametypes.ini and the list.
		[Fact]
		public void GametypesTabDeletesGametype()
		{
			// FFA is added straight to the gametypes data and written to the file, so the delete
			// can be tested without touching CTF or TDM; UpdateGametypesList then refreshes the
			// window list.
			Program.gametypes.Sections.AddSection("FFA");
			Program.gametypes["FFA"].AddKey("positions", "Player,4");
			Program.gametypes["FFA"].AddKey("maplist", "arena");
			Program.gametypes["FFA"].AddKey("captains", "False");
			Program.gametypes["FFA"].AddKey("teams", "1");
			new IniParser.FileIniDataParser().WriteFile(Path.Combine(bot.Folder, "gametypes.ini"), Program.gametypes);
			Program.UpdateGametypesList();
			bot.UI(() => bot.Form.gametypesList.SelectedItem = Program.gametypesList.First(type => type.name == "FFA"));
			bot.Click(bot.Form.gametypesDeleteButton);
			Assert.Equal(new[] { "CTF", "TDM" }, bot.Ini("gametypes.ini").Sections.Select(section => section.SectionName).ToArray());
			Assert.Equal(new[] { "CTF", "TDM" }, Items(bot.Form.gametypesList));
		}

		// The Bans tab lists each ban with its expiry; only a ban whose time has passed
		// reads EXPIRED.
		[Fact]
		public void BansTabShowsExpiredAndPermanentBans()
		{
			// The finally block lifts both bans even if an assert fails, because the fixture and
			// the players are shared with other tests.
			try
			{
				op.Say("!admin ban p3 1s");
				op.Wait("p3 (127.0.0.1) has been banned until");
				// The 1 s ban has run out by the time the list is checked, so it should read
				// EXPIRED.
				System.Threading.Thread.Sleep(2000);
				op.Say("!admin ban p4");
				op.Wait("p4 (127.0.0.1) has been banned permanently.");
				Bot.Until(() => Items(bot.Form.bansList).Contains("p3 -- EXPIRED") && Items(bot.Form.bansList).Contains("p4 -- permanent"));
			}
			finally
			{
				// The expected replies differ: lifting p4's ban names the address, while lifting
				// p3's names the nick.
				op.Say("!admin unban p4");
				op.Wait("Ban removed for '127.0.0.1'.");
				op.Say("!admin unban p3");
				op.Wait("Ban removed for 'p3'.");
			}
			Bot.Until(() => Items(bot.Form.bansList).Length == 0);
		}

		// The Current Pickup tab starts a pickup, force adds and force removes a player,
		// and its label follows.
		[Fact]
		public void CurrentPickupTabStartsForceAddsAndForceRemoves()
		{
			// Reads the label on the window's thread each time it is called, so Until sees
			// changes.
			Func<string> label = () => bot.UI(() => bot.Form.currentPickupcurrentPickupLabel.Text);
			bot.UI(() => bot.Form.currentPickupGametypesComboBox.SelectedItem = Program.gametypesList.First(type => type.name == "CTF"));
			bot.UI(() =>
			{
				bot.Form.currentPickupServersComboBox.SelectedIndex = 0;
				bot.Form.currentPickupMapsComboBox.SelectedItem = "lava";
				// The owner box holds Player objects, so p1 is picked by nick.
				bot.Form.currentPickupOwnersComboBox.SelectedItem = bot.Form.currentPickupOwnersComboBox.Items.Cast<Player>().First(player => player.nick == "p1");
			});
			bot.Click(bot.Form.currentPickupNewPickupButton);
			p1.Wait("p1: A CTF pickup has been started with you as owner.");
			// The label reads (filled/slots) gametype on map; an empty CTF pickup shows 0 of 4.
			Bot.Until(() => label() == "(0/4) CTF on lava");

			bot.UI(() =>
			{
				bot.Form.currentPickupNotCurrentPlayersListBox.SelectedItem = bot.Form.currentPickupNotCurrentPlayersListBox.Items.Cast<Player>().First(player => player.nick == "p2");
				// Index 1 in the position drop-down is the Defence slot, as the message p2 hears
				// confirms.
				bot.Form.currentPickupForceAddNotCurrentPositionDropDown.SelectedIndex = 1;
			});
			bot.Click(bot.Form.currentPickupForceAddButton);
			p2.Wait("You have been entered into the pickup as position Defence");
			Bot.Until(() => label() == "(1/4) CTF on lava");

			bot.UI(() => bot.Form.currentPickupCurrentPlayersListBox.SelectedItem = bot.Form.currentPickupCurrentPlayersListBox.Items.Cast<Player>().First(player => player.nick == "p2"));
			bot.Click(bot.Form.currentPickupForceRemoveButton);
			p2.Wait("You have been removed from the pickup.");
			Bot.Until(() => label() == "(0/4) CTF on lava");
		}

		// With show raws ticked the status window shows the lines read and written;
		// unticked, only the bot's own messages.
		[Fact]
		public void StatusWindowShowsRawLinesOnlyWhenTicked()
		{
			// The status text is read afresh on each poll.
			Func<string> status = () => bot.UI(() => bot.Form.statusWindow.Text);
			bot.UI(() => bot.Form.showRaws.Checked = true);
			p1.Say("!version");
			p1.Wait("p1: BattleBot IRC pickup bot");
			// With raws shown, the incoming PRIVMSG line appears as it was read, next to the bot's
			// reply.
			Bot.Until(() => status().Contains("PRIVMSG #pickup :!version") && status().Contains("-> p1: BattleBot IRC pickup bot"));
			bot.UI(() => bot.Form.showRaws.Checked = false);
			p1.Say("!help");
			p1.Wait("p1: Online help can be found at");
			// With raws off, the same kind of message shows only as "nick in #channel: text", and
			// the raw line is absent.
			Bot.Until(() => status().Contains("p1 in #pickup: !help") && status().Contains("-> p1: Online help"));
			Assert.DoesNotContain("PRIVMSG #pickup :!help", status());
		}
	}
}
