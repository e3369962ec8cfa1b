using System.Linq;
using System.Reflection;
using Xunit;

namespace BattleBot3.Tests
{
	public class CommandTests : BotTest
	{
		public CommandTests(Bot bot) : base(bot) { }

		// !new starts a pickup with the sender as owner.
		[Fact]
		public void NewStartsPickupWithSenderAsOwner()
		{
			p1.Say("!pu CTF Local face");
			p1.Wait("Current pickup status: CTF on face: (0/4)");
			p1.Wait("p1: A CTF pickup has been started with you as owner.");
			Assert.Equal("p1", Program.currentGame.owner.nick);
		}

		// !new's refusals: too few words, unknown gametype or server, a server without the
		// gametype, a map off the list with forcemaps, non-ops with nonopsmakepickup off, a second pickup.
		[Fact]
		public void NewRefusesBadRequests()
		{
			Server only = new Server("Only", "127.0.0.1:27970", "", true, "TDM");
			only.ChangeTo("Only", "127.0.0.1:27970", "", true, "TDM");
			try
			{
				p1.Say("!new CTF");
				p1.Wait("p1: Invalid sytnax. You need to specify at least a gametype and server");
				p1.Say("!new XX Local");
				p1.Wait("p1: No gametype called 'XX' was found.");
				p1.Say("!new CTF Nowhere");
				p1.Wait("p1: No server with the name 'Nowhere' was found.");
				p1.Say("!new CTF Only");
				p1.Wait("p1: The server 'Only' does not support the gametype 'CTF'.");
				Program.settings["main"]["forcemaps"] = "True";
				p1.Say("!new CTF Local moon");
				p1.Wait("p1: You must use one of the maps on the maplist for this gametype.");
				Program.settings["main"]["nonopsmakepickup"] = "False";
				p1.Say("!new CTF Local face");
				p1.Wait("p1: Only channel admins can do that.");
				Program.settings["main"]["nonopsmakepickup"] = "True";
				p1.Say("!new CTF Local face");
				p1.Wait("p1: A CTF pickup has been started with you as owner.");
				p2.Say("!new TDM Local arena");
				p2.Wait("p2: There is already a pickup running. The pickup owner (p1) can cancel it");
				Assert.Equal("CTF", Program.currentGame.gametype.name);
			}
			finally
			{
				Program.serversList.First(server => server.name == "Only").Destroy();
			}
		}

		// !join enters the sender at a position named by its first letter; an empty
		// position (two spaces) takes a free one.
		[Fact]
		public void JoinEntersSenderAtPosition()
		{
			NewPickup();
			p2.Say("!join d");
			p2.Wait("You have been entered into the pickup as position Defence");
			Assert.Equal("Defence", Slot("p2").positionName);
			p3.Say("!join  d");
			p3.Wait("You have been entered into the pickup as position Attack");
		}

		// !join's refusals: no pickup, already in, unknown position, no free slot of a position.
		[Fact]
		public void JoinRefusesWithoutPickupTwiceUnknownPositionAndFullPosition()
		{
			p1.Say("!join");
			p1.Wait("p1: There is no pickup running currently.");
			NewPickup(p1, p2);
			p1.Say("!join d");
			p1.Wait("p1: You are already in the pickup.");
			p3.Say("!join x");
			p3.Wait("p3: Position 'x' not found.");
			p3.Say("!join attack");
			p3.Wait("p3: There are no more slots for the position Attack");
			Assert.Null(Slot("p3"));
		}

		// !leave takes the sender out; a second time it is refused.
		[Fact]
		public void RemoveTakesSenderOut()
		{
			NewPickup(p1, p2);
			p2.Say("!leave");
			p2.Wait("You have been removed from the pickup.");
			Assert.Null(Slot("p2"));
			p2.Say("!remove");
			p2.Wait("p2: You are not in the pickup.");
		}

		// !status gives every slot, !q the short line.
		[Fact]
		public void StatusListsSlotsAndQuickstatusIsShort()
		{
			NewPickup(p1);
			p2.Say("!status");
			p2.Wait("Pickup: 2 team CTF on ??? (TBD) (1/4) :: Attacks p1, -/- Defences -/-, -/-");
			p2.Say("!q");
			p2.Wait("Current pickup status: CTF on ??? (TBD): (1/4) ...Use !status to view the full pickup status.");
		}

		// The owner sets the map with !map; in ownersmode others may not.
		[Fact]
		public void MapIsSetByOwnerOnly()
		{
			NewPickup(p1);
			p1.Say("!map lava");
			p1.Wait("Current pickup status: CTF on lava");
			p2.Say("!map face");
			p2.Wait("p2: Only the pickup owner (p1) can set the map!");
			Assert.Equal("lava", Program.currentGame.map);
		}

		// !map's rules: forcemaps keeps the map on the list; no !map during a mapvote, nor after
		// one unless as admin.
		[Fact]
		public void MapRefusedOffListDuringAndAfterMapvoteUnlessAdmin()
		{
			Program.settings["main"]["mapvotetime"] = "8s";
			NewPickup(p1);
			Program.settings["main"]["forcemaps"] = "True";
			p1.Say("!map moon");
			p1.Wait("p1: You must use one of the maps specified in the maplist.");
			p1.Say("!smv");
			p1.Wait("A mapvote has just been started!");
			p1.Say("!map lava");
			p1.Wait("p1: You cannot set a map while a mapvote is running.");
			p1.Wait("The mapvote has finished. No votes were counted.");
			p1.Say("!map bridge");
			p1.Wait("p1: You cannot override the result of a mapvote.");
			op.Say("!admin map bridge");
			op.Wait("Current pickup status: CTF on bridge");
		}

		// !mode moves the pickup and its players to another gametype.
		[Fact]
		public void ModeMovesPickupAndPlayers()
		{
			NewPickup(p1, p2);
			p1.Say("!mode TDM arena");
			p1.Wait("Current pickup status: TDM on arena: (2/4)");
			Assert.Equal("TDM", Program.currentGame.gametype.name);
			Assert.Equal("Player", Slot("p2").positionName);
		}

		// !changeserv changes the pickup's server; an unknown one is refused.
		[Fact]
		public void ChangeservChangesServer()
		{
			Server other = new Server("Other", "127.0.0.1:27971", "", true, "CTF");
			other.ChangeTo("Other", "127.0.0.1:27971", "", true, "CTF");
			try
			{
				NewPickup(p1);
				p1.Say("!changeserv Nowhere");
				p1.Wait("p1: No server with the name 'Nowhere' was found.");
				p1.Say("!changeserv Other");
				p1.Wait("p1: The game server has been changed to 'Other'.");
				Assert.Equal("Other", Program.currentGame.server.name);
			}
			finally
			{
				Program.serversList.First(server => server.name == "Other").Destroy();
			}
		}

		// !ip gives the pickup's server, or a server's details; with allowipcommand off
		// only admins get them, privately.
		[Fact]
		public void IpShowsServerAndHidesAddressWhenNotAllowed()
		{
			p1.Say("!ip Local");
			p1.Wait("Local: [127.0.0.1:27960] (pass: secret) Admin approved: Yes");
			NewPickup(p1);
			p1.Say("!server");
			p1.Wait("p1: The current server for this pickup game is 'Local'.");
			Program.settings["main"]["allowipcommand"] = "False";
			p1.Say("!ip Local");
			p1.Wait("Local: (Server address + password will be sent after pickup starts)");
			op.Say("!admin ip Local");
			op.Wait("PRIVMSG opper :Local: [127.0.0.1:27960] (pass: secret)");
			op.Wait("opper: The details were sent to you in private.");
		}

		// !addserver adds a server to servers.ini; refused when allowaddservers is off.
		[Fact]
		public void AddserverAddsServerToIni()
		{
			try
			{
				Program.settings["main"]["allowaddservers"] = "False";
				p1.Say("!addserver Extra 127.0.0.1:27999 pw CTF");
				p1.Wait("p1: Regular users are not permitted to add their own servers.");
				Program.settings["main"]["allowaddservers"] = "True";
				p1.Say("!addserver Extra 127.0.0.1:27999 pw CTF");
				p1.Wait("p1: The server 'Extra' with address 127.0.0.1:27999 (password: pw) has been added.");
				Assert.Equal("127.0.0.1:27999", bot.Ini("servers.ini")["Extra"]["address"]);
				Assert.Contains("CTF", Program.serversList.First(server => server.name == "Extra").gametypesArray);
			}
			finally
			{
				Server extra = Program.serversList.FirstOrDefault(server => server.name == "Extra");
				if (extra != null) extra.Destroy();
			}
		}

		// !owner shows the owner, !give hands ownership over.
		[Fact]
		public void OwnerShowsAndGiveHandsOver()
		{
			NewPickup(p1, p2);
			p2.Say("!owner");
			p2.Wait("p2: The current pickup owner is p1.");
			p1.Say("!give p2");
			p1.Wait("The owner of the pickup is now p2.");
			Assert.Equal("p2", Program.currentGame.owner.nick);
		}

		// !cancel ends the pickup.
		[Fact]
		public void CancelEndsPickup()
		{
			NewPickup(p1);
			p1.Say("!end");
			p1.Wait("The pickup was cancelled by p1.");
			Assert.Null(Program.currentGame);
		}

		// The ownersmode rule: others than the owner may not change the map (above), gametype,
		// server or owner, start or cancel.
		[Fact]
		public void OwnersModeRefusesOthers()
		{
			NewPickup(p1, p2);
			p2.Say("!game TDM");
			p2.Wait("p2: Only the pickup owner (p1) can change the gametype!");
			p2.Say("!changeserv Local");
			p2.Wait("p2: You must be an admin or a pickup owner to do that!");
			p2.Say("!give p2");
			p2.Wait("p2: Only the owner of the pickup (p1) can give ownership to someone else.");
			p2.Say("!start");
			p2.Wait("p2: Only the pickup owner (p1) can force a pickup to start!");
			p2.Say("!cancel");
			p2.Wait("p2: Only the pickup owner (p1) can cancel the pickup!");
			Assert.NotNull(Program.currentGame);
		}

		// !start starts a pickup before it is full when its layout makes balanced teams;
		// with no minimumwait the pickup is cleared once the teams are announced.
		[Fact]
		public void StartBeginsBalancedPickupBeforeFull()
		{
			Program.settings["main"]["minimumwait"] = "0";
			NewPickup(p1, p2);
			p1.Say("!go");
			p1.Wait("The pickup is now ready to start! Get ready!");
			p1.Wait("Now starting: CTF on ??? (TBD)");
			op.Wait("TEAM 1: p1");
			op.Wait("TEAM 2: p2");
			op.Wait("A new pickup may now be started with !new.");
		}

		// !start's rule: a layout that would not make balanced teams is refused.
		[Fact]
		public void StartRefusesUnbalancedLayout()
		{
			NewPickup(p1);
			p1.Say("!start");
			p1.Wait("p1: The current pickup layout would not create 2 balanced teams.");
		}

		// A full pickup starts by itself: teams announced, each player gets the server
		// privately, lastpu recorded, the note sent, and after minimumwait a new pickup may start.
		[Fact]
		public void FullPickupStartsByItself()
		{
			NewPickup(p1, p2, p3, p4);
			op.Wait("The pickup is now ready to start! Get ready!");
			p3.Wait("The pickup is starting! Pay attention to the pickup channel!");
			op.Wait("Now starting: CTF on ??? (TBD)");
			op.Wait("TEAM 1: p1 p3");
			op.Wait("TEAM 2: p2 p4");
			p4.Wait("p4: The pickup has started. Your position: Defence, team 'TEAM 2'. Server: 127.0.0.1:27960 (pass: secret).");
			Assert.StartsWith("a CTF with 4 players on ", bot.Ini("settings.ini")["main"]["lastpu"]);
			op.Wait(Program.settings["main"]["pickupnote"]);
			op.Wait("A new pickup may now be started with !new.");
			Bot.Until(() => Program.currentGame == null);
		}

		// Captains are chosen from those who typed !captain, the channel is moderated and
		// captains voiced, they pick in turn, the last open player is assigned, teams announced.
		[Fact]
		public void CaptainsPickTeams()
		{
			Program.settings["main"]["minimumwait"] = "1m";
			p1.Say("!new TDM Local");
			p1.Wait("A TDM pickup has been started with you as owner.");
			p1.Say("!join");
			p1.Wait("You have been entered");
			p1.Say("!captain");
			p1.Wait("p1: You may now be picked as a team captain when the pickup starts.");
			p2.Say("!join");
			p2.Wait("You have been entered");
			p2.Say("!cpt");
			p2.Wait("p2: You may now be picked as a team captain when the pickup starts.");
			p3.Say("!join");
			p4.Say("!join");
			op.Wait("MODE #pickup +m");
			op.Wait("Captains are:");
			Player first = Program.captainsList[0], second = Program.captainsList[1];
			Assert.Equal(new[] { "p1", "p2" }, Program.captainsList.Select(player => player.nick).OrderBy(nick => nick).ToArray());
			op.Wait("You have 1");
			IrcUser waiting = first.nick == "p1" ? p2 : p1, picking = first.nick == "p1" ? p1 : p2;
			waiting.Say("!pick p3");
			waiting.Wait(waiting.Nick + ": It is not your turn to pick.");
			picking.Say("!select 3");
			op.Wait("Now starting: TDM");
			Bot.Until(() => !Program.mainCon.GetChannel("#pickup").Mode.Contains("m"));
			Assert.Equal(first.teamID, Slot("p3").player.teamID);
			Assert.Equal(second.teamID, Slot("p4").player.teamID);
		}

		// !pick's rules: a pick that matches two open players or none is refused; !forcepick (op)
		// picks for the captain.
		[Fact]
		public void PickRefusesAmbiguousAndUnknownAndForcepickPicksForCaptain()
		{
			Program.settings["main"]["minimumwait"] = "1m";
			p1.Say("!new TDM Local");
			p1.Wait("A TDM pickup has been started with you as owner.");
			foreach (IrcUser player in new[] { p1, p2, p3, p4 })
			{
				player.Say("!join");
				player.Wait("You have been entered");
			}
			op.Wait("2 more captain[s] needed!");
			p3.Say("!captain");
			p4.Say("!captain");
			op.Wait("Captains are:");
			op.Wait("You have 1");
			IrcUser picking = bot.Players.First(player => player.Nick == Program.captainsList[Program.captainIndexToPick].nick);
			string open = Program.currentGame.positions.Select(position => position.player).First(player => player.teamID == 0).nick;
			picking.Say("!pick p");
			picking.Wait("Ambiguous choice between");
			picking.Say("!pick zz");
			picking.Wait("No matching player found!");
			op.Say("!forcepick " + open);
			op.Wait("Now starting: TDM");
			Assert.Equal(Program.captainsList[0].teamID, Slot(open).player.teamID);
		}

		// !vote starts a mapvote and votes; after mapvotetime the results are announced,
		// most votes first, and the map set.
		[Fact]
		public void VoteStartsMapvoteAndSetsWinningMap()
		{
			Program.settings["main"]["mapvotetime"] = "12s";
			NewPickup(p1, p2, p3);
			p1.Say("!vote face");
			p1.Wait("A mapvote has just been started!");
			p1.Wait("p1: Your vote for the map 'face' has been counted.");
			p2.Say("!vote lava");
			p2.Wait("p2: Your vote for the map 'lava' has been counted.");
			p3.Say("!vote face");
			p3.Wait("p3: Your vote for the map 'face' has been counted.");
			op.Wait("The mapvote has finished. The results were:");
			op.Wait("2nd: LAVA (1)");
			op.Wait("1st: FACE (2)");
			Bot.Until(() => Program.currentGame.map == "FACE");
		}

		// !need is refused while a pickup fills, calls for substitutes after it started,
		// and is refused again within a minute. A cancel during minimumwait stops its timer, so
		// the next pickup stays.
		[Fact]
		public void NeedCallsForSubstitutesAfterStartOnlyOncePerMinute()
		{
			Program.settings["main"]["minimumwait"] = "20s";
			NewPickup(p1, p2);
			p1.Say("!need");
			p1.Wait("p1: The !need command is only to be used after a pickup has filled");
			p1.Say("!start");
			op.Wait("Now starting: CTF");
			// !need is taken once the pickup's clearing is timed, a moment after that line.
			Bot.Until(() => typeof(Program).GetField("clearPickupTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null);
			p3.Say("!sub 2");
			op.Wait("NOTICE #pickup :2 new player(s) needed to substitute afk/awol players! Join 127.0.0.1:27960 (pass: secret) now!");
			p3.Say("!need");
			p3.Wait("p3: Please do not spam the !need command.");
			op.Say("!admin cancel");
			op.Wait("The pickup was cancelled by opper.");
			NewPickup();
			System.Threading.Thread.Sleep(22000);
			Assert.NotNull(Program.currentGame);
		}

		// !pro notices the channel of free slots, at most once per promotewait.
		[Fact]
		public void PromoteNoticesFreeSlotsOncePerWait()
		{
			NewPickup(p1);
			p2.Say("!pro");
			op.Wait("NOTICE #pickup :There are currently 3 slots remaining to be filled in a CTF pickup on ??? (TBD)!");
			p2.Say("!promote");
			p2.Wait("p2: You cannot promote more than once every 5m.");
		}

		// !last, !list gametypes|maps|servers|bans, !help and !version answer.
		[Fact]
		public void LastListHelpAndVersionAnswer()
		{
			p1.Say("!last");
			p1.Wait("p1: The last pickup was ");
			p1.Say("!list gametypes");
			p1.Wait("p1: CTF, TDM");
			p1.Say("!list maps CTF");
			p1.Wait("p1: face,lava,bridge");
			p1.Say("!list servers TDM");
			p1.Wait("p1: Local (use !server <name> to see more info about any server)");
			p1.Say("!list bans");
			p1.Wait("p1: No bans currently");
			p1.Say("!help");
			p1.Wait("p1: Online help can be found at");
			p1.Say("!version");
			p1.Wait("p1: BattleBot IRC pickup bot");
		}

		// Ops use !say, !topic, !forceadd and !forcerem; non-ops are refused.
		[Fact]
		public void OpCommandsWorkForOpsOnly()
		{
			p3.Say("!say p2 hello");
			p3.Wait("p3: Only channel admins can do that.");
			op.Say("!say p2 hello there");
			p2.Wait("PRIVMSG p2 :hello there");
			op.Say("!topic Pickups every night");
			op.Wait("TOPIC #pickup :Pickups every night");
			Bot.Until(() => bot.Ini("settings.ini")["topics"]["pickup"] == "Pickups every night");
			NewPickup(p1);
			op.Say("!forceadd p2 d");
			p2.Wait("You have been entered into the pickup as position Defence");
			op.Say("!frem p2");
			p2.Wait("You have been removed from the pickup.");
			Assert.Null(Slot("p2"));
		}

		// An op's !ban is saved in [bans] and refuses the nick's (and host's) commands
		// until !unban; non-ops may not ban.
		[Fact]
		public void BanRefusesBannedPlayerUntilUnban()
		{
			p3.Say("!ban p4");
			p3.Wait("p3: Only channel admins can do that.");
			try
			{
				op.Say("!ban p4 1h");
				op.Wait("p4 (127.0.0.1) has been banned until");
				Assert.True(long.Parse(bot.Ini("settings.ini")["bans"]["p4"]) > 0);
				p4.Say("!status");
				p4.Wait("p4: You are banned from the pickup bot until");
			}
			finally
			{
				op.Say("!admin unban p4");
				op.Wait("Ban removed for '127.0.0.1'.");
			}
			Bot.Until(() => bot.Ini("settings.ini")["bans"]["p4"] == null);
			p4.Say("!status");
			p4.Wait("There is no pickup running currently.");
		}

		// !ban with banbans: a permanent ban sets +b and kicks.
		[Fact]
		public void PermanentBanWithBanbansSetsBanAndKicks()
		{
			Program.settings["main"]["banbans"] = "True";
			try
			{
				op.Say("!admin ban p4");
				op.Wait("MODE #pickup +b p4");
				op.Wait("KICK #pickup p4");
				Bot.Until(() => !p4.InChannel);
			}
			finally
			{
				op.Say("!admin unban p4");
				op.Wait("Ban removed for '127.0.0.1'.");
				op.Send("MODE #pickup -bb p4!*@* 127.0.0.1!*@*");
				Rejoin(p4);
			}
		}

		// !admin from a non-op is refused; from an op it forces the command.
		[Fact]
		public void AdminPrefixForcesCommandsForOpsOnly()
		{
			NewPickup(p1);
			p2.Say("!admin cancel");
			p2.Wait("p2: Only channel operators may use the !admin prefix.");
			p2.Say("!ADMIN cancel");
			p2.Wait("p2: Only channel operators may use the !admin prefix.");
			Assert.NotNull(Program.currentGame);
			op.Say("!admin cancel");
			op.Wait("The pickup was cancelled by opper.");
			Assert.Null(Program.currentGame);
		}
	}
}
