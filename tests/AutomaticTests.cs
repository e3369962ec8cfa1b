using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace BattleBot3.Tests
{
	public class AutomaticTests : BotTest
	{
		public AutomaticTests(Bot bot) : base(bot) { }

		// An unfilled pickup is cancelled after pickuptimeout, counted from its own start,
		// not from that of a pickup cancelled before it.
		[Fact]
		public void UnfilledPickupTimesOut()
		{
			Program.settings["main"]["pickuptimeout"] = "20s";
			DateTime first = DateTime.Now;
			p1.Say("!new CTF Local");
			p1.Say("!cancel");
			Thread.Sleep(8000);
			NewPickup(p1);
			Thread.Sleep(first.AddSeconds(23) - DateTime.Now);
			Assert.NotNull(Program.currentGame);
			op.Wait("The pickup timed out before it was filled.");
			Assert.Null(Program.currentGame);
		}

		// A player who parts or is kicked leaves the pickup; an owner who leaves hands
		// ownership on.
		[Fact]
		public void PlayersWhoPartOrAreKickedLeaveAndOwnershipMovesOn()
		{
			try
			{
				NewPickup(p1, p2, p3);
				p2.Part();
				Bot.Until(() => Slot("p2") == null);
				p1.Part();
				op.Wait("The owner of the pickup is now p3.");
				Bot.Until(() => Slot("p1") == null);
				op.Send("KICK #pickup p3");
				Bot.Until(() => Slot("p3") == null);
				Assert.Equal("PickupBot", Program.currentGame.owner.nick);
			}
			finally
			{
				Rejoin(p1, p2, p3);
			}
		}

		// Flood control refuses a repeated command and kicks (the bot being op) after
		// 4 more commands within 6 s.
		[Fact]
		public void FloodControlWarnsOnRepeatAndKicksFastCommands()
		{
			Program.settings["main"]["usetopics"] = "True";
			try
			{
				p3.Say("!version");
				p3.Wait("p3: BattleBot IRC pickup bot");
				p3.Say("!version");
				p3.Wait("PRIVMSG p3 :Please do not repeat commands in quick succesion!");
				foreach (string command in new[] { "!help", "!version", "!last", "!list gametypes", "!q" }) p4.Say(command);
				op.Wait("KICK #pickup p4 :DO NOT FLOOD THE BOT! The bot will not respond for another 30 seconds.");
				Bot.Until(() => !p4.InChannel);
			}
			finally
			{
				Rejoin(p4);
			}
		}

		// Flood control's second limit: 7 commands within 20 s, though never 4 within 6 s.
		[Fact]
		public void FloodControlKicksSevenCommandsInTwentySeconds()
		{
			Program.settings["main"]["usetopics"] = "True";
			try
			{
				string[] commands = { "!help", "!version", "!last", "!list gametypes", "!list maps CTF", "!list servers", "!list bans", "!q" };
				for (int i = 0; i < commands.Length; i++)
				{
					if (i == 3 || i == 6) Thread.Sleep(7500);
					p2.Say(commands[i]);
				}
				op.Wait("KICK #pickup p2 :DO NOT FLOOD THE BOT! The bot will not respond for another 60 seconds.");
				Bot.Until(() => !p2.InChannel);
			}
			finally
			{
				Rejoin(p2);
			}
		}

		// The two-hourly tip, the note to a player joining while a pickup runs, a nick
		// change that follows the player, and PING answered.
		[Fact]
		public void TipJoinNoteNickChangeAndPing()
		{
			typeof(Program).GetMethod("tipsTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, null });
			op.Wait("PRIVMSG #pickup :Tip: ");
			NewPickup(p1);
			p4.Part();
			Rejoin(p4);
			p4.Wait("p4: A pickup is currently running in this channel: CTF on ??? (TBD). Type !join in #pickup to join in!");
			bot.UI(() => bot.Form.showRaws.Checked = true);
			try
			{
				p1.Send("NICK p5");
				Bot.Until(() => Slot("p5") != null);
				Bot.Until(() => bot.UI(() => bot.Form.statusWindow.Text).Contains("-> PONG"));
			}
			finally
			{
				p1.Send("NICK p1");
				bot.UI(() => bot.Form.showRaws.Checked = false);
			}
			Bot.Until(() => Program.playersList.ToList().Any(player => player.nick == "p1"));
		}
	}
}
