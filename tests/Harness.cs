using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace BattleBot3.Tests
{
	/// <summary>
	/// A player: a plain IRC client on the test server that keeps every line it receives, with
	/// the IRC colour and bold codes taken out.
	/// </summary>
	public class IrcUser
	{
		static readonly Regex formatting = new Regex("\u0003[0-9]{0,2}(,[0-9]{1,2})?|[\u0002\u001F\u0016\u000F]");
		public string Nick { get; private set; }
		/// <summary>
		/// Whether the server last told this client that it joined #pickup, rather than that it
		/// left or was kicked.
		/// </summary>
		public bool InChannel { get; private set; }
		StreamWriter writer;
		List<string> lines = new List<string>();
		int mark;

		public IrcUser(string nick)
		{
			Nick = nick;
			TcpClient client = new TcpClient("127.0.0.1", 6667);
			writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true };
			StreamReader reader = new StreamReader(client.GetStream());
			Thread thread = new Thread(() =>
			{
				try
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (line.StartsWith("PING")) Send("PONG" + line.Substring(4));
						if (line.StartsWith(":" + nick + "!") && line.Contains(" JOIN ")) InChannel = true;
						if ((line.StartsWith(":" + nick + "!") && line.Contains(" PART ")) || line.Contains(" KICK #pickup " + nick + " ")) InChannel = false;
						lock (lines)
						{
							lines.Add(formatting.Replace(line, ""));
							Monitor.PulseAll(lines);
						}
					}
				}
				catch (IOException) { }
			});
			thread.IsBackground = true;
			thread.Start();
			Send("NICK " + nick);
			Send("USER " + nick + " 0 * :" + nick);
			Wait(" 001 ");
		}

		public void Send(string line)
		{
			lock (writer) writer.WriteLine(line);
		}

		public void Join()
		{
			Mark();
			Send("JOIN #pickup");
			Wait(" 366 ");
		}

		public void Part()
		{
			Send("PART #pickup");
			Bot.Until(() => !InChannel);
		}

		/// <summary>
		/// Says a line in the channel; what comes back is looked for from here on.
		/// </summary>
		public void Say(string text)
		{
			Mark();
			Send("PRIVMSG #pickup :" + text);
		}

		public void Mark()
		{
			lock (lines) mark = lines.Count;
		}

		/// <summary>
		/// The first line since the mark that holds the text, or null when none came in time; the
		/// mark moves past the line found.
		/// </summary>
		public string Heard(string text, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			lock (lines)
			{
				while (true)
				{
					for (int i = mark; i < lines.Count; i++)
					{
						if (!lines[i].Contains(text)) continue;
						mark = i + 1;
						return lines[i];
					}
					TimeSpan left = end - DateTime.Now;
					if (left <= TimeSpan.Zero) return null;
					Monitor.Wait(lines, left);
				}
			}
		}

		public string Wait(string text, int seconds = 40)
		{
			string line = Heard(text, seconds);
			if (line == null) Assert.Fail(Nick + " did not hear '" + text + "' within " + seconds + " s");
			return line;
		}
	}

	/// <summary>
	/// The bot as a user runs it: Program.Main on its own STA thread, in a folder holding copies of
	/// the shipped ini files, connected with its Connect button. The first user in the channel,
	/// "opper", is its operator and gives the bot op too.
	/// </summary>
	public class Bot : IDisposable
	{
		public string Folder { get; private set; }
		public mainForm Form { get; private set; }
		public IrcUser Op { get; private set; }
		public IrcUser[] Players { get; private set; }

		public Bot()
		{
			Folder = Path.Combine(Path.GetTempPath(), "pickupbot-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			foreach (string file in new[] { "settings.ini", "servers.ini", "gametypes.ini" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(Folder, file));
			Environment.CurrentDirectory = Folder;
			Op = new IrcUser("opper");
			Op.Join();
			Thread main = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
			main.SetApartmentState(ApartmentState.STA);
			main.IsBackground = true;
			main.Start();
			Until(() => (Form = (mainForm)typeof(Program).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)) != null);
			Until(() => UI(() => Form.statusWindow.Text).Contains("Welcome"));
			Players = new[] { new IrcUser("p1"), new IrcUser("p2"), new IrcUser("p3"), new IrcUser("p4") };
			Connect();
		}

		/// <summary>
		/// Presses Connect, ops the bot, and waits until it knows every player.
		/// </summary>
		public void Connect()
		{
			Op.Mark();
			Click(Form.botSettingsConnectButton);
			Op.Wait(":PickupBot!");
			Op.Send("MODE #pickup +o PickupBot");
			Until(() => Program.mainCon.GetChannelUser("#pickup", "PickupBot").IsOp);
			foreach (IrcUser player in Players)
			{
				if (!player.InChannel) player.Join();
			}
			Until(() => Players.All(player => Program.playersList.ToList().Any(known => known.nick == player.Nick)));
		}

		public static void Until(Func<bool> condition, int seconds = 40)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end)
			{
				try
				{
					if (condition()) return;
				}
				catch (Exception) { }
				Thread.Sleep(100);
			}
			Assert.True(condition(), "The condition did not come true within " + seconds + " s");
		}

		/// <summary>
		/// Runs on the window's thread and waits for it; a dialog it opens must be closed by then.
		/// </summary>
		public void UI(Action action, Control control = null)
		{
			control = control ?? Form;
			IAsyncResult result = control.BeginInvoke((MethodInvoker)(() => action()));
			Assert.True(result.AsyncWaitHandle.WaitOne(40000), "The window did not answer");
			control.EndInvoke(result);
		}

		public T UI<T>(Func<T> function)
		{
			T value = default(T);
			UI(() => { value = function(); });
			return value;
		}

		/// <summary>
		/// Shows the button's tab, as a user would, and presses the button; returns at once, so
		/// a dialog the button opens can be used.
		/// </summary>
		public IAsyncResult Press(Button button)
		{
			return Form.BeginInvoke((MethodInvoker)(() =>
			{
				TabPage page = button.Parent as TabPage;
				if (page != null) ((TabControl)page.Parent).SelectedTab = page;
				button.PerformClick();
			}));
		}

		public void Click(Button button)
		{
			Done(Press(button));
		}

		public static void Done(IAsyncResult pressed)
		{
			Assert.True(pressed.AsyncWaitHandle.WaitOne(40000), "The window did not answer");
		}

		/// <summary>
		/// The open window of that type, or with that title, once it is there.
		/// </summary>
		public Form Dialog(Func<Form, bool> which)
		{
			Form found = null;
			Until(() => (found = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(which)) != null);
			return found;
		}

		public IniParser.Model.IniData Ini(string name)
		{
			return new IniParser.FileIniDataParser().ReadFile(Path.Combine(Folder, name));
		}

		public void Dispose()
		{
			if (Form != null) Form.BeginInvoke((MethodInvoker)(() => Form.Close()));
		}
	}

	[CollectionDefinition("bot", DisableParallelization = true)]
	public class BotCollection : ICollectionFixture<Bot> { }

	/// <summary>
	/// Each test starts from these settings and no pickup, and leaves no pickup behind.
	/// </summary>
	[Collection("bot")]
	public abstract class BotTest : IDisposable
	{
		static readonly Dictionary<string, string> baseline = new Dictionary<string, string>
		{
			{ "pickuptimeout", "0" }, { "minimumwait", "3s" }, { "promotewait", "5m" }, { "mapvotetime", "4s" },
			{ "nonopsmakepickup", "True" }, { "noticeplayers", "False" }, { "messageonjoin", "True" },
			{ "allowipcommand", "True" }, { "usetopics", "False" }, { "forcemaps", "False" }, { "banbans", "False" },
			{ "allowaddservers", "True" }, { "multiplemapvotes", "False" }, { "allowmapvotes", "True" }, { "ownersmode", "True" },
		};
		protected Bot bot;
		protected IrcUser op, p1, p2, p3, p4;

		protected BotTest(Bot bot)
		{
			this.bot = bot;
			op = bot.Op;
			p1 = bot.Players[0];
			p2 = bot.Players[1];
			p3 = bot.Players[2];
			p4 = bot.Players[3];
			foreach (KeyValuePair<string, string> setting in baseline) Program.settings["main"][setting.Key] = setting.Value;
			foreach (IrcUser user in bot.Players.Concat(new[] { op })) user.Mark();
		}

		/// <summary>
		/// The current pickup's slot that holds the nick, or null.
		/// </summary>
		protected Position Slot(string nick)
		{
			return Program.currentGame.positions.FirstOrDefault(position => position.player != null && position.player.nick == nick);
		}

		protected void Rejoin(params IrcUser[] players)
		{
			foreach (IrcUser player in players)
			{
				if (player.InChannel && Program.mainCon.IsJoined("#pickup", player.Nick)) continue;
				Bot.Until(() => !player.InChannel && !Program.mainCon.IsJoined("#pickup", player.Nick));
				player.Join();
			}
			Bot.Until(() => players.All(player => Program.playersList.ToList().Any(known => known.nick == player.Nick)));
		}

		/// <summary>
		/// Starts a CTF pickup owned by p1 and enters the players given, Attack then Defence.
		/// </summary>
		protected void NewPickup(params IrcUser[] players)
		{
			p1.Say("!new CTF Local");
			p1.Wait("A CTF pickup has been started with you as owner.");
			foreach (IrcUser player in players)
			{
				player.Say("!join");
				player.Wait("You have been entered into the pickup");
			}
		}

		public void Dispose()
		{
			op.Send("MODE #pickup -m");
			if (Program.currentGame == null) return;
			op.Say("!admin cancel");
			op.Wait("The pickup was cancelled by opper.");
		}
	}
}
