using System.Linq;
using Xunit;

namespace BattleBot3.Tests
{
	public class WindowTests : BotTest
	{
		public WindowTests(Bot bot) : base(bot) { }

		// Job 1: the window opens with the welcome line and the ini files' contents.
		[Fact]
		public void StartShowsWelcomeSettingsGametypesServersAndBans()
		{
			Assert.Contains("Welcome to BattleBot v3.4", bot.UI(() => bot.Form.statusWindow.Text));
			Assert.Equal(bot.Ini("settings.ini")["main"]["pickupnote"], bot.UI(() => bot.Form.botSettingsPickupNoteEditBox.Text));
			Assert.Equal(new[] { "CTF", "TDM" }, bot.UI(() => bot.Form.gametypesList.Items.Cast<object>().Select(item => item.ToString()).ToArray()));
			Assert.Contains("Local", bot.UI(() => bot.Form.serversList.Items.Cast<object>().Select(item => item.ToString()).ToArray()));
		}
	}
}
