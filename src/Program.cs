/*
 * Runs an IRC pickup-game bot with a Windows Forms front end. Main shows the form on the main
 * thread and starts RunProgram on a background thread, which loads settings.ini, servers.ini and
 * gametypes.ini and fills the form. Connect starts a connection thread whose IrcClient events pass
 * channel lines to ProcessIRCCommand, which applies flood and ban checks and then dispatches each
 * "!" command to a Command_ method. Pickup state is static and shared between the IRC thread and
 * several System.Timers timers: currentGame, pickupStarted, waitingForPick and captainsList. A
 * pickup moves from Command_New through joins to StartPickup, then automatic teams or captain
 * picks, then FinishPickup and finally ClearPickup.
 */
using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using Meebey.SmartIrc4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;
using System.IO;
using Timer = System.Timers.Timer;

namespace BattleBot3
{
    public static class Program
    {
        #region Variables
        // NOTE: make sure there aren't any errors here, people may want to read this!
        public static string BATTLEBOT_VERSION_NUMBER { get; private set; }
        public static string BATTLEBOT_HOME_URL { get; private set; }
        /// <summary>
        /// Raw IRC control characters, set in Main. The Format helpers wrap text in them, and
        /// mainCon_OnChannelMessage strips them from incoming lines before commands are parsed.
        /// </summary>
        public static char FORMAT_BOLD { get; private set; }
        public static char FORMAT_UNDERLINE { get; private set; }
        public static char FORMAT_COLOR { get; private set; }

        /// <summary>
        /// Matches any of # ; [ ] =, which would break an INI key or section. Command_Addserver
        /// uses it to reject server names and addresses.
        /// </summary>
        private static Regex isInvalidIniString = new Regex(@"(#|;|\[|\]|=)+");

        /// <summary>
        /// Created by FinishPickup when minimumwait is positive; when it fires, it calls
        /// ClearPickup. While a game exists, Command_Need only works if this is non-null.
        /// </summary>
        private static Timer clearPickupTimer;
        /// <summary>
        /// One-shot timer armed by Command_New from the pickuptimeout setting. When it fires it
        /// cancels the pickup; StartPickup stops it.
        /// </summary>
        private static Timer pickupTimeoutTimer;
        /// <summary>
        /// Serves as the "mapvote running" flag. StartMapvote creates it, and both
        /// mapvoteTimer_Elapsed and ClearPickup set it back to null. Command_Map and Command_Vote
        /// test it for null.
        /// </summary>
        public static Timer mapvoteTimer { get; private set; }
        /// <summary>
        /// Captains chosen in startPickupTimer_Elapsed, in picking order. The position in this list
        /// decides the team number, and captainIndexToPick indexes into it.
        /// </summary>
        public static List<Player> captainsList { get; private set; }
        /// <summary>
        /// Unix time in seconds of the last successful !need. Command_Need refuses non-admin calls
        /// within 60 seconds of it.
        /// </summary>
        private static long lastNeedCommand = 0;
        private static long lastPromoteCommand = 0;

        /// <summary>
        /// Unix seconds of the last !pro broadcast, compared against the promotewait setting in
        /// Command_Promote.
        /// </summary>
        public static long lastPromote = 0;
        /// <summary>
        /// Index into captainsList of the captain whose turn it is. NextCaptainPick advances it and
        /// wraps it to 0 after the last captain.
        /// </summary>
        public static int captainIndexToPick { get; private set; }
        /// <summary>
        /// Set by StartPickup and cleared by ClearPickup and Command_New. While true, !join and
        /// !remove are refused, and a late !captain can trigger the start timer.
        /// </summary>
        private static bool pickupStarted = false;
        /// <summary>
        /// Number of picks left for the current captain, minus one. NextCaptainPick decrements it
        /// and hands over to the next captain once it drops below zero.
        /// </summary>
        public static int changeCaptainIn { get; private set; }
        /// <summary>
        /// True from captain selection in startPickupTimer_Elapsed until FinishPickup or
        /// ClearPickup. It gates !pick and !forcepick, and blocks !captain changes.
        /// </summary>
        public static bool waitingForPick { get; private set; }

        /// <summary>
        /// Backing field for currentGame; the property setter also refreshes the form.
        /// </summary>
        private static Game internalGame;
        private static mainForm mainForm;
        /// <summary>
        /// Parsed settings.ini. It is written back to disk after changes to bans, topics and
        /// lastpu; bool.Parse on its keys throws if a key is missing or not true/false.
        /// </summary>
        public static IniData settings;
        public static IniData servers;
        public static IniData gametypes;
        /// <summary>
        /// Thread running ConnectToServer, which blocks in IrcClient.Listen. Connect and
        /// DestroyConThread abort it.
        /// </summary>
        private static Thread conThread;
        public static FileIniDataParser parser = new FileIniDataParser();
        private static Timer tipsTimer;
        /// <summary>
        /// Rebuilt on each RandomTip call, so each tip's enabled flag reflects the settings at that
        /// moment.
        /// </summary>
        private static List<TipStruct> tips;
        /// <summary>
        /// Seeded in RunProgram; RandomTip uses it to pick a tip.
        /// </summary>
        private static Random rnumgen;
        /// <summary>
        /// Whether the auth message has been sent on this connection. SetNowConnected resets it, so
        /// the first channel join after each connect sends it again.
        /// </summary>
        private static bool authed = false;
        #endregion

        /// <summary>
        /// Fills the shared lists and formatting characters before any other thread starts, because
        /// RunProgram and the form read them. It then starts the config and IRC setup on a
        /// background thread and blocks in the form's message loop on this thread. Because
        /// IRCThread is a background thread, closing the form ends the process without waiting for
        /// it.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            gametypesList = new List<Gametype>();
            serversList = new List<Server>();
            playersList = new List<Player>();
            captainsList = new List<Player>();
            BATTLEBOT_VERSION_NUMBER = "v3.4";
            BATTLEBOT_HOME_URL = "http://pickupbot.example/BattleBot/";
            FORMAT_BOLD = '\u0002';
            FORMAT_COLOR = '\u0003';
            FORMAT_UNDERLINE = '\u001F';

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form is created before IRCThread starts, since RunProgram's UpdateMainForm calls
            // Invoke on its controls.
            mainForm = new mainForm();

            Thread.CurrentThread.Name = "mainThread";
            #region Initialises a new thread for the IRC connection
            // RunProgram only starts the tips timer, loads config and fills the form, then
            // returns. The IRC connection itself is made later by Connect, on its own thread.
            Thread IRCThread = new Thread(RunProgram);
            IRCThread.Name = "IRCThread";
            IRCThread.IsBackground = true;
            IRCThread.Start();
            #endregion

            Application.Run(mainForm);
        }

        /// <summary>
        /// Runs on a timer thread each time the tips interval (two hours, set in RunProgram)
        /// elapses.
        /// </summary>
        private static void tipsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RandomTip();
        }
        /// <summary>
        /// Picks a random tip that the current settings allow and sends it to every joined channel.
        /// The list is built fresh on each call, so conditions such as ownersmode or whether a
        /// pickup exists are evaluated now.
        /// </summary>
        private static void RandomTip()
        {
            #region Define the tips list
            // Each tip is paired with the condition under which it is shown. Several read settings
            // through bool.Parse or ConvertToSeconds, so a missing or malformed setting throws
            // here.
            tips = new List<TipStruct>
            {
                new TipStruct("You can view online help at " + BATTLEBOT_HOME_URL + "helpIndex.htm", true),
                new TipStruct("Channel operators can force any action with the !admin prefix.", true),
                new TipStruct("You can type !join followed by a letter to join a specific position in the pickup.", true),
                new TipStruct("Anybody can create a new pickup with the !new command: !new <gametype> <server> <map>", bool.Parse(settings["main"]["nonopsmakepickup"])),
                new TipStruct("You can change the current gametype at any time by typing !game <gametype>", !bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("The pickup owner can change the current gametype at any time by typing !game <gametype>", bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("You can view the current maplist by typing !list maps", currentGame != null),
                new TipStruct("You can list all gametypes that this bot runs by typing !list gametypes", true),
                new TipStruct("!status shows the full pickup status, but !q shows a quickstatus that doesn't highlight player names.", currentGame != null),
                new TipStruct("You can change the map for the current game with !map <mapname>, or use !smv to start a map vote.", !bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("The pickup owner can change the map for the current game with !map <mapname>, or use !smv to start a map vote.", bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("!smv starts a mapvote, or you can just type !vote <map> to start one and submit your vote at the same time.", bool.Parse(settings["main"]["allowmapvotes"])),
                new TipStruct("Admins can change the pickup owner with !admin owner <nick>", bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("Anyone can start the pickup before it's full with !start", !bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("The pickup owner can start the pickup before it's full with !start", bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("You can see who currently owns the pickup by typing !owner", currentGame != null),
                new TipStruct("You can type !captain (or !cpt) at any time if you want to be a team captain, even before the pickup has started!", currentGame == null ? false : currentGame.gametype.captainMode),
                new TipStruct("If you are the team captain, when using !pick to pick players for your team, you can use only part of their name, if you wish.", true),
                new TipStruct("For " + settings["main"]["minimumwait"] + " after a pickup has finished, you can type !need to try to gather substitutes for afk players.", (ConvertToSeconds(settings["main"]["minimumwait"]) > 0)),
                new TipStruct("You can change the server that the current pickup will be played on with the !changeserv command", !bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("The pickup owner can change the server that the current pickup will be played on with the !changeserv command", bool.Parse(settings["main"]["ownersmode"])),
                new TipStruct("Anyone may add their own server to the pickup bot with the !addserver command. Your added server can then be used in pickup games!", bool.Parse(settings["main"]["allowaddservers"])),
                new TipStruct("You can make the bot say things with !say.", true),
                new TipStruct("When you start a pickup, you are made the owner of that pickup, and are given control over it.", true),
                new TipStruct("You can use !last to see when the last pickup was played, as well as what gametype it was, the number of players who joined it, and what server they played on.", true),
                new TipStruct("!list bans will show you all banned players on the bot, even if their bans are expired.", true),
            };
            #endregion
            // get a valid tip and output it
            int t = rnumgen.Next(0, tips.Count);
            while (!tips.ElementAt(t).useThis) t = rnumgen.Next(0, tips.Count);
            // The loop above keeps drawing random indexes until it hits a tip whose useThis is
            // true. Several tips pass a literal true, so the loop always ends.
            string tip = tips.ElementAt(t).tip;
            foreach (string channel in mainCon.GetChannels())
            {
                // Sent at low priority, so queued command replies go out first.
                SendChannelMessage(FormatColor("Tip: " + tip, "14"), channel, Priority.Low);
            }
        }
        /// <summary>
        /// Starts a vote window: it arms a one-shot timer for mapvotetime, announces the vote in
        /// every channel, then marks the game so a plain !map can no longer override the result.
        /// Callers must ensure currentGame is non-null; Command_SMV checks this.
        /// </summary>
        public static void StartMapvote()
        {
            // ConvertToSeconds turns a string such as "1m30s" into 90, so this becomes a 90000 ms
            // interval.
            mapvoteTimer = new Timer(ConvertToSeconds(settings["main"]["mapvotetime"]) * 1000);
            mapvoteTimer.AutoReset = false;
            mapvoteTimer.Elapsed += new ElapsedEventHandler(mapvoteTimer_Elapsed);
            mapvoteTimer.Start();
            // Turns the setting into readable text, e.g. "1m30s" becomes "1 minutes30 secs". The
            // replacement order matters: each inserted word contains none of the letters replaced
            // after it, so "hours" is not rewritten by the "m" step.
            string vtime = Regex.Replace(settings["main"]["mapvotetime"], "(s)+", " secs");
            vtime = Regex.Replace(vtime, "(w)", " weeks");
            vtime = Regex.Replace(vtime, "(d)+", " days");
            vtime = Regex.Replace(vtime, "(h)+", " hours");
            vtime = Regex.Replace(vtime, "(m)+", " minutes");
            foreach (string channel in mainCon.GetChannels())
            {
                SendChannelMessage("A mapvote has just been started! Vote for a map with the " + FormatUnderline("!vote <map>") + " command! You have " + vtime + " to vote.", channel, Priority.Low);
            }
            // Sets Game.mapvoteAlreadyCalled, which Command_Map and Command_SMV check afterwards.
            currentGame.StartMapVote();
        }
        /// <summary>
        /// Runs on a timer thread when the vote window closes. It counts each player's stored
        /// mapVote only if that player currently holds a slot, announces up to three results in
        /// every channel, and sets the map to the most-voted one.
        /// </summary>
        private static void mapvoteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Cleared first, so !map and !vote see the vote as over even when no game remains.
            mapvoteTimer = null;
            if (currentGame == null) return;
            // Work out the mapvote result
            List<MapvoteCountStruct> voteCounts = new List<MapvoteCountStruct>();
            foreach (Player player in playersList)
            {
                // Votes are kept on the Player objects; ClearPickup resets them to null.
                if (player.mapVote == null) continue;
                bool playerInGame = false;
                // Only votes from players who still hold a slot are counted; players who left or
                // were removed after voting drop out.
                foreach (Position pos in currentGame.positions)
                {
                    if (pos.player == null) continue;
                    if (pos.player == player)
                    {
                        playerInGame = true;
                        break;
                    }
                }
                if (!playerInGame) continue;
                // Tallies votes by exact string. Command_Vote stores votes upper-cased, so
                // differently cased votes for one map merge. A new MapvoteCountStruct starts at 1,
                // e.g. votes "DM1", "DM1", "E1M1" give DM1 = 2 and E1M1 = 1.
                MapvoteCountStruct voteCount = null;
                foreach (MapvoteCountStruct vote in voteCounts)
                {
                    if (vote.mapName == player.mapVote)
                    {
                        voteCount = vote;
                        break;
                    }
                }
                if (voteCount == null)
                    voteCounts.Add(new MapvoteCountStruct(player.mapVote));
                else
                    voteCount.IncVotes();
            }
            // Order by votes descending
            IEnumerable<MapvoteCountStruct> orderedVotes = voteCounts.OrderBy(vote => vote.votes);
            orderedVotes = orderedVotes.Reverse();
            // See map list
            string top1 = "", top2 = "", top3 = "";
            int stop;
            // orderedVotes is a deferred LINQ query, so each Count() and ElementAt() call re-runs
            // the sort. The loop fills at most three result lines and stops.
            for (stop = 0; stop < orderedVotes.Count(); stop++)
            {
                if (stop == 0)
                {
                    top1 = FormatBold("1st: " + orderedVotes.ElementAt(stop).mapName + " (" + orderedVotes.ElementAt(stop).votes + ")");
                }
                else if (stop == 1)
                {
                    top2 = "2nd: " + orderedVotes.ElementAt(stop).mapName + " (" + orderedVotes.ElementAt(stop).votes + ")";
                }
                else if (stop == 2)
                {
                    top3 = "3rd: " + orderedVotes.ElementAt(stop).mapName + " (" + orderedVotes.ElementAt(stop).votes + ")";
                }
                else
                {
                    break;
                }
            }
            // Output results
            if (top1 == "")
            {
                // top1 stays empty only when no player holding a slot had voted.
                foreach (string channel in mainCon.GetChannels()) SendChannelMessage("The mapvote has finished. No votes were counted.", channel, Priority.Low);
            }
            else
            {
                foreach (string channel in mainCon.GetChannels())
                {
                    SendChannelMessage("The mapvote has finished. The results were:", channel, Priority.Low);
                    // Results go out third, second, first, so the winner is the last line each
                    // channel sees.
                    if (top3 != "") SendChannelMessage(top3, channel, Priority.Low);
                    if (top2 != "") SendChannelMessage(top2, channel, Priority.Low);
                    SendChannelMessage(top1, channel, Priority.Low);
                }
                // The winner becomes the map. Because StartMapvote already set
                // mapvoteAlreadyCalled, only an admin !map can replace it afterwards.
                currentGame.map = orderedVotes.ElementAt(0).mapName;
            }
            AllStatus();
        }
        #region Process received IRC messages
        /// <summary>
        /// Entry point for every channel line starting with "!", called by mainCon_OnChannelMessage
        /// after formatting is stripped. When the usetopics setting is true (the form's
        /// flood-control checkbox), it first applies a repeat check and two flood windows per
        /// player. It then refuses !admin from non-operators, refuses banned nicks or hosts on
        /// non-admin commands, logs the command, and hands it to the first Command_ method whose
        /// alias matches.
        /// </summary>
        public static void ProcessIRCCommand(string command, IrcEventArgs e)
        {
            if (bool.Parse(settings["main"]["usetopics"]))
            {
                // Current Unix time in whole seconds; the same computation appears wherever stored
                // timestamps are compared.
                System.TimeSpan utc = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
                long currentTime = (long)utc.TotalSeconds;
                Player thisPlayer = null;
                foreach (Player thisGamePlayer in playersList)
                {
                    if (thisGamePlayer.nick == e.Data.Nick)
                    {
                        thisPlayer = thisGamePlayer;
                        break;
                    }
                }
                if (thisPlayer != null)
                {
                    // An identical command within 13 seconds of the player's lastMessageTime is
                    // dropped. The warning is sent only while alreadyWarnedAboutRepeating is
                    // false, so it goes out once.
                    if (command == thisPlayer.lastMessage && currentTime - thisPlayer.lastMessageTime <= 13)
                    {
                        if (!thisPlayer.alreadyWarnedAboutRepeating)
                        {
                            SendPrivateMessage("Please do not repeat commands in quick succesion! (Wait another 10 seconds)", e.Data.Nick, Priority.Low);
                            thisPlayer.alreadyWarnedAboutRepeating = true;
                        }
                        return;
                    }
                    thisPlayer.lastMessage = command;
                    // anti-flood part 1
                    if (!(currentTime - thisPlayer.lastMessageTime > 6))
                    {
                        // 4 within 6 seconds
                        thisPlayer.messagesUntilKick--;
                        // The penalty moves lastMessageTime 20 seconds into the future.
                        // currentTime minus it stays at or below 6 until about 26 seconds later,
                        // and every command in that time drives the counter below zero and is
                        // ignored.
                        if (thisPlayer.messagesUntilKick == 0)
                        {
                            // flooding detected. raw kick/warn
                            thisPlayer.lastMessageTime = currentTime + 20;
                            // The nick tested here is the bot's own: it kicks only where the bot
                            // is a channel operator, and otherwise posts a warning.
                            if (mainCon.GetChannelUser(e.Data.Channel, nick).IsOp) mainCon.RfcKick(e.Data.Channel, e.Data.Nick, "DO NOT FLOOD THE BOT! The bot will not respond for another 30 seconds.");
                            else SendChannelMessage(e.Data.Nick + ": Flooding detected. Please wait 30 seconds before sending another command.", e.Data.Channel, Priority.Low);
                            return;
                        }
                        if (thisPlayer.messagesUntilKick < 0) return; // this player is being ignored
                    }
                    else
                    {
                        // not in the last 6 seconds; reset everything
                        thisPlayer.lastMessageTime = currentTime;
                        thisPlayer.messagesUntilKick = 4;
                    }
                    // anti-flood part 2
                    if (!(currentTime - thisPlayer.lastMessageTime2 > 20))
                    {
                        // 7 within 20 seconds
                        thisPlayer.messagesUntilKick2--;
                        if (thisPlayer.messagesUntilKick2 == 0)
                        {
                            // flooding detected. raw kick/warn
                            thisPlayer.lastMessageTime2 = currentTime + 40;
                            if (mainCon.GetChannelUser(e.Data.Channel, nick).IsOp) mainCon.RfcKick(e.Data.Channel, e.Data.Nick, "DO NOT FLOOD THE BOT! The bot will not respond for another 60 seconds.");
                            else SendChannelMessage(e.Data.Nick + ": Flooding detected. Please wait 60 seconds before sending another command.", e.Data.Channel, Priority.Low);
                            return;
                        }
                        if (thisPlayer.messagesUntilKick2 < 0) return; // this player is being ignored
                    }
                    else
                    {
                        // not in the last 20 seconds; reset everything
                        thisPlayer.lastMessageTime2 = currentTime;
                        thisPlayer.messagesUntilKick2 = 7;
                    }
                }
            }
            // !admin from a non-operator gets only this refusal. Operators' !admin commands also
            // skip the ban check below.
            if (command.ToLower().StartsWith("!admin") && !mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel operators may use the " + FormatUnderline("!admin") + " prefix.", e.Data.Channel, Priority.Low);
            }
            else
            {
                // normal user check for banned
                if (!command.ToLower().StartsWith("!admin"))
                {
                    System.TimeSpan utc = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
                    long currentTime = (long)utc.TotalSeconds;
                    // Ban keys are nicks or hosts with '-' stored as '_' (see Command_Ban), so the
                    // sender's nick and host are changed the same way before comparing.
                    foreach (KeyData ban in settings["bans"])
                    {
                        if (ban.KeyName == e.Data.Nick.Replace('-', '_') || ban.KeyName == mainCon.GetIrcUser(e.Data.Nick).Host.Replace('-', '_'))
                        {
                            // A value of 0 means permanent; otherwise it is a Unix expiry time.
                            // Expired entries stay in the file but no longer block.
                            if (long.Parse(ban.Value) == 0 || long.Parse(ban.Value) > currentTime)
                            {
                                SendChannelMessage(e.Data.Nick + ": You are banned from the pickup bot " + (int.Parse(ban.Value) <= 0 ? "permanently." : "until " + new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(int.Parse(ban.Value)).ToString() + "."), e.Data.Channel, Priority.Low);
                                return;
                            }
                        }
                    }
                }

                // Logs every command that passed the flood and ban checks, before dispatch.
                WriteToStatusWindow(e.Data.Nick + " in " + e.Data.Channel + ": " + command);

                // START USER COMMANDS
                #region User commands
                string[] joinCommands = { "join" };
                // Each alias list is tested with StartsWith on the lower-cased line, and the first
                // list that matches wins. So "!q" also catches any command starting with "!q", and
                // "!changeserv" reaches Command_Changeserv only because that list is tested before
                // modeCommands, which holds "change".
                string[] newCommands = { "new", "create", "pickup", "pu" };
                string[] changeservCommands = { "changeserv" };
                string[] statusCommands = { "status", "teams", "slots" };
                string[] quickstatusCommands = { "quickstatus", "qs", "q" };
                string[] removeCommands = { "remove", "leave", "exit" };
                string[] mapCommands = { "map" };
                string[] modeCommands = { "mode", "game", "change" };
                string[] startCommands = { "start", "go" };
                string[] IPCommands = { "ip", "server" };
                string[] addserverCommands = { "addserver" };
                string[] needCommands = { "need", "sub" };
                string[] ownerCommands = { "owner", "give" };
                string[] cancelCommands = { "cancel", "end", "stop" };
                string[] voteCommands = { "vote" };
                string[] mapvoteCommands = { "smv", "startmapvote", "startvote" };
                string[] captainCommands = { "captain", "capt", "cpt" };
                string[] pickCommands = { "pick", "select" };
                string[] forceaddCommands = { "forceadd", "forcejoin", "fadd" };
                string[] forceremCommands = { "forcerem", "forcekick", "frem", "kick" };
                string[] listCommands = { "list" };
                string[] sayCommands = { "say" };
                string[] promoteCommands = { "pro" };
                string[] lastCommands = { "last" };
                string[] topicCommands = { "topic" };
                string[] forcepickCommands = { "forcepick" };
                string[] banCommands = { "ban", "puban", "bbban" };
                string[] unbanCommands = { "unban", "puunban", "bbunban" };
                string[] helpCommands = { "help" };
                string[] versionCommands = { "version", "vers", "info" };

                foreach (string thisCommand in joinCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        // For "!admin join x" the prefix is removed, giving {"join","x"};
                        // otherwise it gives {"!join","x"}. Every Command_ method reads its
                        // arguments from index 1.
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        // asAdmin comes from the prefix alone, since non-operators were refused
                        // above. A fresh IrcEventArgsClone carries only nick and channel, which
                        // lets other methods call Command_ methods with a made-up sender such as
                        // the bot itself.
                        Command_Join(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in newCommands)
                {
                    // "!pickup" also starts with "!pick", but this list is tested before
                    // pickCommands, so it reaches Command_New.
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_New(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in changeservCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Changeserv(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in statusCommands)
                {
                    // "!status", "!teams" and "!slots" all give the full slot listing; the
                    // quickstatus aliases follow.
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Status(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in quickstatusCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Quickstatus(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in removeCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Remove(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in mapCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Map(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in modeCommands)
                {
                    // "!game", "!mode" and "!change" reach Command_Mode. Any longer word starting
                    // with "change" and not caught earlier lands here too.
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Mode(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in startCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Start(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in IPCommands)
                {
                    // "!server" is tested before "!addserver" can match, but that one starts with
                    // "!add", so the two do not collide.
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_IP(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in addserverCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Addserver(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in needCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Need(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in ownerCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Owner(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in cancelCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Cancel(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in voteCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Vote(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in mapvoteCommands)
                {
                    // "!smv" starts a vote without casting one; "!vote" below both starts one and
                    // casts.
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_SMV(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in captainCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Captain(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in pickCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Pick(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }
                #endregion

                // END USER COMMANDS
                // START ADMIN COMMANDS
                #region Admin commands
                foreach (string thisCommand in sayCommands)
                {
                    // Commands in this region are dispatched the same way as user commands. Each
                    // Command_ method does its own operator, owner or bot check.
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Say(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in promoteCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Promote(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in lastCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Last(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in forceaddCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Forceadd(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in forceremCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Forcerem(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in listCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_List(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in topicCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Topic(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in forcepickCommands)
                {
                    // Tested after pickCommands, but "!forcepick" does not start with "!pick", so
                    // it still reaches here.
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Forcepick(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in banCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Ban(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in unbanCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Unban(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in helpCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Help(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }

                foreach (string thisCommand in versionCommands)
                {
                    if (command.ToLower().StartsWith("!" + thisCommand) || command.ToLower().StartsWith("!admin " + thisCommand))
                    {
                        string[] parameters = command.Replace("!admin ", "").Split(' ');
                        Command_Version(parameters, command.ToLower().StartsWith("!admin"), new IrcEventArgsClone(e.Data.Nick, e.Data.Channel));
                        return;
                    }
                }
                #endregion
                // END ADMIN COMMANDS
            }
        }
        /// <summary>
        /// Joins a player (or an Admin-specified player) to the pickup bot as the specified position.
        /// </summary>
        /// <param name="parameters">!join <position></param>
        /// <param name="asAdmin">Whether or not this command was used via !admin</param>
        /// <param name="e">Information about the sender of the command</param>
        public static void Command_Join(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // Refusals come first: no game, already started, or full. Each sends one reply and
            // stops.
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently. You can start a new one with the " + FormatUnderline("!new") + " command.", e.Data.Channel, Priority.Low);
                return;
            }
            if (pickupStarted)
            {
                SendChannelMessage(e.Data.Nick + ": The pickup has already started. Sorry!", e.Data.Channel, Priority.Low);
                return;
            }
            // Full means FilledSlots is not below TotalSlots.
            if (!(currentGame.FilledSlots() < currentGame.TotalSlots()))
            {
                SendChannelMessage(e.Data.Nick + ": The pickup is now filled. Sorry!", e.Data.Channel, Priority.Low);
                return;
            }
            // With no position given, the first open slot's name is used. The full-pickup check
            // above guarantees an open slot exists, so parameters is always replaced here.
            if (parameters.Length < 2 || parameters[1] == "")
            {
                foreach (Position thisPos in currentGame.positions)
                {
                    if (thisPos.player == null)
                    {
                        parameters = new string[2];
                        parameters[0] = "join";
                        parameters[1] = thisPos.positionName;
                        break;
                    }
                }
            }
            Player thisPlayer = null;
            foreach (Player thisGamePlayer in playersList)
            {
                if (thisGamePlayer.nick == e.Data.Nick)
                {
                    thisPlayer = thisGamePlayer;
                    break;
                }
            }
            // mainCon_OnChannelMessage adds every speaker to playersList before dispatch, and
            // Command_Forceadd passes a nick it found there.
            if (thisPlayer == null) throw new NullReferenceException("Player tried to join a pickup but no player object existed for them!");
            bool alreadyInGame = false;
            foreach (Position pos in currentGame.positions)
            {
                if (pos.player == null) continue;
                if (pos.player == thisPlayer)
                {
                    alreadyInGame = true;
                    break;
                }
            }
            if (alreadyInGame)
            {
                SendChannelMessage(e.Data.Nick + ": You are already in the pickup.", e.Data.Channel, Priority.Low);
                return;
            }
            foreach (Position thisPos in currentGame.positions)
            {
                // A position matches on its full name or on just the first letter of the argument,
                // case-insensitively, and the first matching position in slot order wins. For
                // example, "!join dx" picks the first position whose name starts with D.
                if (thisPos.positionName.ToUpper() == parameters[1].ToUpper() || thisPos.positionName.ToUpper().StartsWith(parameters[1].ToUpper().Substring(0, 1)))
                {
                    // Once a name matches, only slots with that exact name are tried. If all are
                    // taken, it reports no slots rather than trying another position with the same
                    // initial.
                    foreach (Position position in currentGame.positions)
                    {
                        if (position.positionName == thisPos.positionName && position.player == null)
                        {
                            position.player = thisPlayer;
                            SendPrivateMessage("You have been entered into the pickup as position " + FormatBold(position.positionName), e.Data.Nick, Priority.AboveMedium);
                            // AllStatus broadcasts the new count first, then PickupCheckFull
                            // starts the pickup if this join filled the last slot.
                            AllStatus();
                            PickupCheckFull();
                            return;
                        }
                    }
                    SendChannelMessage(e.Data.Nick + ": There are no more slots for the position " + FormatBold(thisPos.positionName), e.Data.Channel, Priority.AboveMedium);
                    return;
                }
            }
            SendChannelMessage(e.Data.Nick + ": Position '" + parameters[1] + "' not found.", e.Data.Channel, Priority.AboveMedium);
        }
        /// <summary>
        /// Starts a new pickup, unless one is already running. The pickup will error if the specified gametype/server doesn't exist.
        /// </summary>
        /// <param name="parameters">!new <gametype> <server> <map (optional)></param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_New(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // With nonopsmakepickup false, only !admin (that is, operators) can start a pickup.
            if (!bool.Parse(settings["main"]["nonopsmakepickup"]) && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                return;
            }
            // Admins may start a new pickup over a running one.
            if (currentGame != null && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": There is already a pickup running. The pickup owner (" + currentGame.owner.ToString() + ") can cancel it with " + FormatUnderline("!cancel") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 3)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid sytnax. You need to specify at least a gametype and server to start a pickup on. The command syntax is: " + FormatUnderline("!new <gametype> <server> <map>") + ". " + (bool.Parse(settings["main"]["forcemaps"]) ? "" : "The map is optional."), e.Data.Channel, Priority.Low);
                return;
            }
            // The old game is dropped before the arguments are checked, so an admin !new that then
            // fails validation leaves no pickup running.
            if (currentGame != null) currentGame = null;
            Gametype type = null;
            foreach (Gametype thisType in gametypesList)
            {
                // The loop does not break, so the last case-insensitive match is kept.
                if (thisType.name.ToUpper() == parameters[1].ToUpper()) type = thisType;
            }
            if (type == null)
            {
                SendChannelMessage(e.Data.Nick + ": No gametype called '" + parameters[1] + "' was found. Use the command " + FormatUnderline("!list gametypes") + " to list all available gametypes.", e.Data.Channel, Priority.Low);
                return;
            }
            Server server = null;
            foreach (Server thisServer in serversList)
            {
                if (thisServer.name.ToUpper() == parameters[2].ToUpper()) server = thisServer;
            }
            if (server == null)
            {
                SendChannelMessage(e.Data.Nick + ": No server with the name '" + parameters[2] + "' was found. Use the command " + FormatUnderline("!list servers") + " to list all available servers.", e.Data.Channel, Priority.Low);
                return;
            }
            // The server's gametypesArray is compared against Gametype.ToString(), so the server's
            // list must hold that exact string.
            if (!server.gametypesArray.Contains(type.ToString()))
            {
                SendChannelMessage(e.Data.Nick + ": The server '" + parameters[2] + "' does not support the gametype '" + type.ToString() + "'. Use the command " + FormatUnderline("!list servers") + " to list all available servers.", e.Data.Channel, Priority.Low);
                return;
            }
            string map = "";
            if (parameters.Length > 3)
            {
                if (bool.Parse(settings["main"]["forcemaps"]) == true)
                {
                    // With forcemaps on, the map is checked with a case-insensitive Contains on
                    // the whole comma-separated maplist text. This differs from Command_Mode,
                    // which splits the list.
                    if (!(type.mapList.ToUpper().Contains(parameters[3].ToUpper())))
                    {
                        SendChannelMessage(e.Data.Nick + ": You must use one of the maps on the maplist for this gametype. Use the command " + FormatUnderline("!list maps " + type.name) + " to view the available maps.", e.Data.Channel, Priority.Low);
                        return;
                    }
                }
                map = parameters[3];
            }
            else if (bool.Parse(settings["main"]["forcemaps"]) == true)
            {
                SendChannelMessage(e.Data.Nick + ": You must use one of the maps on the maplist for this gametype. Use the command " + FormatUnderline("!list maps " + type.name) + " to view the available maps.", e.Data.Channel, Priority.Low);
                return;
            }
            Player ownerObj = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Data.Nick)
                {
                    ownerObj = player;
                    break;
                }
            }
            if (ownerObj == null) throw new NullReferenceException("Player tried to start a pickup but no player object existed for them!");
            // Sets the client's delay between queued sends back to 1200 ms. FinishPickup raises it
            // to 1650 for its burst of team messages.
            mainCon.SendDelay = 1200;
            // The gametype's teamNumber becomes the team count. The Game constructor builds the
            // empty slots, and the currentGame setter refreshes the form.
            currentGame = new Game(type, server, map, ownerObj, type.teamNumber);
            SendChannelMessage(e.Data.Nick + ": A " + type.name + " pickup has been started with you as owner.", e.Data.Channel, Priority.Low);
            // Timers left from an earlier pickup are stopped so they cannot clear or cancel this
            // new one.
            if (clearPickupTimer != null) clearPickupTimer.Stop();
            if (pickupTimeoutTimer != null) pickupTimeoutTimer.Stop();
            // A pickuptimeout of 0 (for example "0s") disables the automatic cancel.
            if (ConvertToSeconds(settings["main"]["pickuptimeout"]) > 0)
            {
                pickupTimeoutTimer = new Timer(ConvertToSeconds(settings["main"]["pickuptimeout"]) * 1000);
                pickupTimeoutTimer.AutoReset = false;
                pickupTimeoutTimer.Elapsed += new ElapsedEventHandler(pickupTimeoutTimer_Elapsed);
                pickupTimeoutTimer.Start();
            }
            // Resets the started flag, which may still be set if an admin replaced a started
            // pickup.
            pickupStarted = false;
            AllStatus();
        }
        /// <summary>
        /// Cancels as the bot itself with asAdmin true, so Command_Cancel skips its owner check and
        /// words the message as a timeout. If the bot is in no channel, GetChannels()[0] throws
        /// IndexOutOfRangeException and the game is simply dropped.
        /// </summary>
        private static void pickupTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (currentGame == null) return;
            try
            {
                Command_Cancel(new string[1] { "cancel" }, true, new IrcEventArgsClone(nick, mainCon.GetChannels()[0]));
            }
            catch (IndexOutOfRangeException)
            {
                currentGame = null;
            }
        }
        /// <summary>
        /// Changes the server for the current pickup, if one exists.
        /// </summary>
        /// <param name="parameters">!changeserv <server></param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_Changeserv(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently. The " + FormatUnderline("!server") + " command is used to change the game server once a pickup has started.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid sytnax. You need to specify a server. The command syntax is: " + FormatUnderline("!server <server>") + ". You can see a list of servers with " + FormatUnderline("!list servers") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            Player ownerObj = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Data.Nick)
                {
                    ownerObj = player;
                    break;
                }
            }
            if (ownerObj == null) throw new NullReferenceException("Player tried to change server but no player object existed for them!");
            // The owner check applies only in ownersmode; otherwise any known player may change
            // the server.
            if (ownerObj != currentGame.owner && !asAdmin && bool.Parse(settings["main"]["ownersmode"]))
            {
                SendChannelMessage(e.Data.Nick + ": You must be an admin or a pickup owner to do that! The current pickup owner is " + currentGame.owner.ToString() + ".", e.Data.Channel, Priority.Low);
                return;
            }
            Server server = null;
            foreach (Server thisServer in serversList)
            {
                if (thisServer.name.ToUpper() == parameters[1].ToUpper()) server = thisServer;
            }
            if (server == null)
            {
                SendChannelMessage(e.Data.Nick + ": No server with the name '" + parameters[1] + "' was found. Use the command " + FormatUnderline("!list servers") + " to list all available servers.", e.Data.Channel, Priority.Low);
                return;
            }
            // Same gametype compatibility rule as Command_New: the server must list the current
            // gametype's string.
            if (!server.gametypesArray.Contains(currentGame.gametype.ToString()))
            {
                SendChannelMessage(e.Data.Nick + ": The server '" + parameters[1] + "' does not support the gametype '" + currentGame.gametype.ToString() + "'. Use the command " + FormatUnderline("!list servers") + " to list all available servers.", e.Data.Channel, Priority.Low);
                return;
            }
            // The Game has no setter logic for server, so AllStatus below refreshes the form.
            currentGame.server = server;
            foreach (string channel in mainCon.GetChannels())
            {
                SendChannelMessage(e.Data.Nick + ": The game server has been changed to '" + parameters[1] + "'.", channel, Priority.Low);
            }
            AllStatus();
        }
        /// <summary>
        /// Shows the full pickup status of the current pickup, if one exists.
        /// </summary>
        /// <param name="parameters">!status</param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_Status(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage("There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            string slotsString = "";
            // Builds one group per position, in gametype order. Each group is the plural position
            // name followed by each slot of that name: the player's nick (bold for the owner) or
            // "-/-" for an open slot. For example, one Attacker per team with 2 teams and bob
            // joined gives " Attackers bob, -/-", plus formatting.
            foreach (PositionStruct thisPosition in currentGame.gametype.positionArray)
            {
                // Adds "s" unless the name already ends in a lower-case s.
                slotsString += " " + FormatUnderline(FormatColor((thisPosition.position.EndsWith("s") ? thisPosition.position : thisPosition.position + "s"), "06"));
                bool needComma = false;
                foreach (Position playerPosition in currentGame.positions)
                {
                    if (playerPosition.positionName != thisPosition.position) continue;
                    if (needComma) slotsString += ",";
                    slotsString += " ";
                    if (playerPosition.player != null)
                    {
                        if (playerPosition.player == currentGame.owner) slotsString += FormatBold(playerPosition.player.nick);
                        else slotsString += playerPosition.player.nick;
                    }
                    else slotsString += "-/-";
                    needComma = true;
                }
            }
            string teams = FormatColor(currentGame.teams + " team ", "07");
            // A team count of 1 or less is shown as FFA instead of a number.
            if (currentGame.teams <= 1) teams = FormatColor("FFA ", "07");
            SendChannelMessage(FormatBold("Pickup:") + " " + teams + FormatColor(currentGame.gametype.name, "03") + " on " + FormatColor(currentGame.map, "03") + " " + FormatColor("(" + currentGame.FilledSlots() + "/" + currentGame.TotalSlots() + ")", "10") + " ::" + slotsString, e.Data.Channel, Priority.Low);
        }
        /// <summary>
        /// Shows a quickstatus of the current pickup, if one exists.
        /// </summary>
        /// <param name="parameters">!q</param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_Quickstatus(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // GetQuickstatusString handles the no-pickup case itself.
            SendChannelMessage(GetQuickstatusString(), e.Data.Channel, Priority.Low);
        }
        /// <summary>
        /// Removes a player from the current pickup.
        /// </summary>
        /// <param name="parameters">!remove</param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Inforamtion about the sender of the command.</param>
        public static void Command_Remove(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently. You can start a new one with the " + FormatUnderline("!new") + " command.", e.Data.Channel, Priority.Low);
                return;
            }
            if (pickupStarted)
            {
                SendChannelMessage(e.Data.Nick + ": The pickup has already started. Sorry!", e.Data.Channel, Priority.Low);
                return;
            }
            // The same started and full checks as Command_Join apply, and they also bind
            // Command_Forcerem and CheckPlayerLeft, which remove players through this method.
            if (!(currentGame.FilledSlots() < currentGame.TotalSlots()))
            {
                SendChannelMessage(e.Data.Nick + ": The pickup is now filled. Sorry!", e.Data.Channel, Priority.Low);
                return;
            }
            Player thisPlayer = null;
            foreach (Player thisGamePlayer in playersList)
            {
                if (thisGamePlayer.nick == e.Data.Nick)
                {
                    thisPlayer = thisGamePlayer;
                    break;
                }
            }
            // Fallback for a player no longer in playersList, for example one dropped after
            // leaving every channel. They are found by nick among the slots, which lets
            // Command_Forcerem and CheckPlayerLeft remove players who are already gone.
            if (thisPlayer == null)
            {
                foreach (Position pos in currentGame.positions)
                {
                    if (pos.player != null)
                    {
                        if (pos.player.nick == e.Data.Nick)
                        {
                            thisPlayer = pos.player;
                            break;
                        }
                    }
                }
            }
            if (thisPlayer == null) throw new NullReferenceException("Player tried to leave a pickup but no player object existed for them!");
            foreach (Position pos in currentGame.positions)
            {
                if (pos.player != null)
                {
                    if (pos.player == thisPlayer)
                    {
                        // Only the first slot holding this player is cleared. The Position setter
                        // refreshes the player lists.
                        pos.player = null;
                        SendPrivateMessage("You have been removed from the pickup.", e.Data.Nick, Priority.AboveMedium);
                        AllStatus();
                        return;
                    }
                }
            }
            SendChannelMessage(e.Data.Nick + ": You are not in the pickup.", e.Data.Channel, Priority.AboveMedium);
        }
        /// <summary>
        /// Sets the map to be played on for the current pickup, if one is running.
        /// </summary>
        /// <param name="parameters">!map <map></param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_Map(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running, currently.", e.Data.Channel, Priority.Low);
                return;
            }
            // Non-admins must be a known player, and in ownersmode they must also be the owner.
            if (!asAdmin)
            {
                Player ownerObj = null;
                foreach (Player player in playersList)
                {
                    if (player.nick == e.Data.Nick)
                    {
                        ownerObj = player;
                        break;
                    }
                }
                if (ownerObj == null)
                {
                    SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can set the map!", e.Data.Channel, Priority.Low);
                    return;
                }
                if (ownerObj != currentGame.owner && bool.Parse(settings["main"]["ownersmode"]))
                {
                    SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can set the map!", e.Data.Channel, Priority.Low);
                    return;
                }
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Please specify which map to set the pickup to. Example: " + FormatUnderline("!map <mapname>") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // With forcemaps, the map is checked by case-insensitive Contains on the maplist text,
            // as in Command_New.
            if (!(currentGame.gametype.mapList.ToUpper().Contains(parameters[1].ToUpper())) && bool.Parse(settings["main"]["forcemaps"]) == true)
            {
                SendChannelMessage(e.Data.Nick + ": You must use one of the maps specified in the maplist. To see the maplist, type " + FormatUnderline("!list maps " + currentGame.gametype.ToString()) + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // This check has no admin exception: while a vote runs, nobody can set the map
            // directly.
            if (mapvoteTimer != null)
            {
                SendChannelMessage(e.Data.Nick + ": You cannot set a map while a mapvote is running. Use " + FormatUnderline("!vote " + parameters[1]) + " instead.", e.Data.Channel, Priority.Low);
                return;
            }
            // After any mapvote on this game, only an admin can replace the result.
            if (currentGame.mapvoteAlreadyCalled && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": You cannot override the result of a mapvote.", e.Data.Channel, Priority.Low);
                return;
            }
            currentGame.map = parameters[1];
            AllStatus();
        }
        /// <summary>
        /// Changes the gametype of the current pickup, if one is running.
        /// </summary>
        /// <param name="parameters">!game <gametype> <map></param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_Mode(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (parameters.Length < 2)
            {
                // The usage hint names the first loaded gametype, or "DM" when none are loaded.
                string defaultType = "DM";
                if (gametypesList.Count > 0) defaultType = gametypesList.ElementAt(0).ToString();
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. Please specify the gametype you wish to change to, i.e. " + FormatUnderline("!game " + defaultType) + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // With forcemaps on, a map argument is required along with the gametype.
            if (parameters.Length < 3 && bool.Parse(settings["main"]["forcemaps"]))
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. Please specify the gametype you wish to change to, and a map to use on the new gametype; i.e. " + FormatUnderline("!game " + parameters[1] + " <map>") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            Player ownerObj = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Data.Nick)
                {
                    ownerObj = player;
                    break;
                }
            }
            // Unlike Command_Map, this known-player check applies to admins too.
            if (ownerObj == null)
            {
                SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can change the gametype!", e.Data.Channel, Priority.Low);
                return;
            }
            if (ownerObj != currentGame.owner && !asAdmin && bool.Parse(settings["main"]["ownersmode"]))
            {
                SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can change the gametype!", e.Data.Channel, Priority.Low);
                return;
            }
            Gametype type = null;
            foreach (Gametype thisType in gametypesList)
            {
                if (thisType.name.ToUpper() == parameters[1].ToUpper())
                {
                    type = thisType;
                    break;
                }
            }
            if (type == null)
            {
                SendChannelMessage(e.Data.Nick + ": No gametype called " + parameters[1] + " found!", e.Data.Channel, Priority.Low);
                return;
            }
            else if (bool.Parse(settings["main"]["forcemaps"]))
            {
                // Here the map must equal one maplist entry exactly (case-insensitive) after
                // splitting on commas. This is stricter than the Contains test in Command_New and
                // Command_Map.
                if (!type.mapList.ToUpper().Split(',').Contains(parameters[2].ToUpper()))
                {
                    SendChannelMessage(e.Data.Nick + ": That is not a valid map for the gametype " + type.ToString() + ".", e.Data.Channel, Priority.Low);
                    return;
                }
            }
            // Slot total of the new gametype. For example, positions A x2 and B x1 with teamNumber
            // 2 give (2+1)*2 = 6, and more than 6 current players refuses the change.
            int numSlots = 0;
            foreach (PositionStruct strut in type.positionArray)
            {
                numSlots += strut.numberOf;
            }
            numSlots *= type.teamNumber;
            if (currentGame.FilledSlots() > numSlots)
            {
                SendChannelMessage(e.Data.Nick + ": There are currently " + currentGame.FilledSlots() + " players in the pickup, and " + type.name + " games only have " + numSlots + " player slots, so the gametype could not be changed.", e.Data.Channel, Priority.Low);
                return;
            }
            Server gameServer = null;
            // The first server in serversList that lists the new gametype is used; the current
            // server is not kept.
            foreach (Server server in serversList)
            {
                if (server.gametypesArray.Contains(type.ToString()))
                {
                    gameServer = server;
                    break;
                }
            }
            if (gameServer == null)
            {
                SendChannelMessage(e.Data.Nick + ": There are no servers set up that support the gametype '" + parameters[1] + "'!", e.Data.Channel, Priority.Low);
                return;
            }
            // if you've got this far, all is well
            Game newGame = new Game(type, gameServer, parameters.Length > 2 ? parameters[2] : "", currentGame.owner, type.teamNumber);
            // Players are moved in two passes. First, each goes to an open slot with the same
            // position name. Then anyone not yet placed takes the next open slot in order. The
            // slot-count check above guarantees enough slots.
            List<Player> picked = new List<Player>();
            foreach (Position thisPos in currentGame.positions)
            {
                if (thisPos.player == null) continue;
                foreach (Position thisPick in newGame.positions)
                {
                    if (thisPick.player != null) continue;
                    if (thisPos.positionName == thisPick.positionName)
                    {
                        thisPick.player = thisPos.player;
                        picked.Add(thisPos.player);
                        break;
                    }
                }
            }
            foreach (Position thisPos in currentGame.positions)
            {
                if (thisPos.player == null) continue;
                if (picked.Contains(thisPos.player)) continue;
                foreach (Position thisPick in newGame.positions)
                {
                    if (thisPick.player != null) continue;
                    thisPick.player = thisPos.player;
                    break;
                }
            }
            // Assigning currentGame refreshes the form through its setter; the old Game is
            // dropped.
            currentGame = newGame;
            // output the quickstatus and say it went ok
            AllStatus();
            PickupCheckFull(); // this will automatically start the pickup if required
        }
        /// <summary>
        /// If the requirements have been fulfilled, will start a pickup that is currently running.
        /// </summary>
        /// <param name="parameters">!start</param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_Start(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // Forwards to the overload that checks ownership and team balance. The parameterless
            // PickupCheckFull starts only a full pickup.
            PickupCheckFull(asAdmin, e);
        }
        /// <summary>
        /// Shows the IP for the server that the current game is running on; or if a server is specified in the parameters, will show that server's IP/password/gametypes.
        /// </summary>
        /// <param name="parameters">!ip [server]</param>
        /// <param name="asAdmin">Whether or not this command was used via !admin.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_IP(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (parameters.Length < 2 && currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. Please specify the server you wish to view, i.e " + FormatUnderline("!server <servername>") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // With no argument this names the current game's server. The check above guarantees a
            // game exists in this case.
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": The current server for this pickup game is '" + currentGame.server.ToString() + "'.", e.Data.Channel, Priority.Low);
            }
            else
            {
                Server gameServer = null;
                foreach (Server server in serversList)
                {
                    // There is no break, so the last case-insensitive match is kept.
                    if (server.name.ToUpper() == parameters[1].ToUpper())
                    {
                        gameServer = server;
                    }
                }
                if (gameServer == null)
                {
                    SendChannelMessage(e.Data.Nick + ": No server with the name '" + parameters[1] + "' was found. Use the command " + FormatUnderline("!list servers") + " to list all available servers.", e.Data.Channel, Priority.Low);
                    return;
                }
                // The condition reduces to "allowipcommand is false and the command came through
                // !admin". In that case the full details go privately to the sender; every other
                // case falls through to the channel output below.
                if (!(bool.Parse(settings["main"]["allowipcommand"]) || !asAdmin))
                {
                    SendPrivateMessage((gameServer.adminApproved ? FormatBold(gameServer.name) : gameServer.name) + ": [" + gameServer.address + "] (pass: " + (gameServer.pass == "" ? "None" : gameServer.pass) + ") Admin approved: " + (gameServer.adminApproved ? "Yes" : "No"), e.Data.Nick, Priority.Low);
                    SendPrivateMessage((gameServer.adminApproved ? FormatBold(gameServer.name) : gameServer.name) + " gametypes: " + gameServer.gametypes, e.Data.Nick, Priority.Low);
                    SendChannelMessage(e.Data.Nick + ": The details were sent to you in private.", e.Data.Channel, Priority.Low);
                    return;
                }
                // With allowipcommand false, the channel sees only the name and approval status.
                // Otherwise it sees the address and password too.
                if (!bool.Parse(settings["main"]["allowipcommand"])) SendChannelMessage((gameServer.adminApproved ? FormatBold(gameServer.name) : gameServer.name) + ": (Server address + password will be sent after pickup starts) Admin approved: " + (gameServer.adminApproved ? "Yes" : "No"), e.Data.Channel, Priority.Low);
                else SendChannelMessage((gameServer.adminApproved ? FormatBold(gameServer.name) : gameServer.name) + ": [" + gameServer.address + "] (pass: " + (gameServer.pass == "" ? "None" : gameServer.pass) + ") Admin approved: " + (gameServer.adminApproved ? "Yes" : "No"), e.Data.Channel, Priority.Low);
                SendChannelMessage((gameServer.adminApproved ? FormatBold(gameServer.name) : gameServer.name) + " gametypes: " + gameServer.gametypes, e.Data.Channel, Priority.Low);
            }
        }
        /// <summary>
        /// Adds a server to the pickup bot.
        /// </summary>
        /// <param name="parameters">!addserver <server name> <server address> [server password] "list of gametypes that this server supports"</param>
        /// <param name="asAdmin">Whether or not this command was issued by an Admin with the !admin prefix.</param>
        /// <param name="e">Information about the sender of the command.</param>
        public static void Command_Addserver(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (!bool.Parse(settings["main"]["allowaddservers"]) && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": Regular users are not permitted to add their own servers.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 4)
            {
                SendChannelMessage(e.Data.Nick + ": To add a new server, use the following syntax: " + FormatUnderline("!addserver <name> <address> <password> <gametypes>") + ", where <password> is optional, and <gametypes> is a list of gametypes supported by the server that run on this bot, seperated with spaces (i.e. DM CTF TDM etc.)", e.Data.Channel, Priority.Low);
                return;
            }
            // Name and address are later used as INI section and value text, so characters from
            // isInvalidIniString are refused.
            if (isInvalidIniString.Match(parameters[1]).Success)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid server name (none of the following characters are allowed: #, ;, =, [, ])", e.Data.Channel, Priority.Low);
                return;
            }
            if (isInvalidIniString.Match(parameters[2]).Success)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid server address (none of the following characters are allowed: #, ;, =, [, ])", e.Data.Channel, Priority.Low);
                return;
            }
            string pass = "";
            string thisLotOfGametypes = "";
            // Each argument from index 3 on is compared case-sensitively with gametype names. An
            // unmatched word at index 3 becomes the password, and an unmatched later word adds an
            // empty entry. For example, "!addserver s1 host:27960 secret DM CTF" gives pass
            // "secret" and gametypes "DM,CTF,".
            for (int p = 3; p < parameters.Length; p++)
            {
                string thisGametype = "";
                foreach (Gametype type in gametypesList)
                {
                    if (type.ToString() == parameters[p]) thisGametype = type.ToString();
                }
                if (thisGametype == "" && p == 3)
                {
                    pass = parameters[p];
                    continue;
                }
                thisLotOfGametypes += thisGametype + ",";
            }
            // This is empty only when no argument after the password slot contributed, e.g. a
            // single unknown word that was taken as the password.
            if (thisLotOfGametypes == "")
            {
                SendChannelMessage(e.Data.Nick + ": You must specify at least one valid gametype that your server runs.", e.Data.Channel, Priority.Low);
                return;
            }
            // asAdmin goes in the argument position that UpdateServersList fills from
            // adminapproved, so servers added through !admin count as approved.
            Server newServer = new Server(parameters[1], parameters[2], pass, asAdmin, thisLotOfGametypes);
            newServer.ChangeTo(parameters[1], parameters[2], pass, asAdmin, thisLotOfGametypes);
            SendChannelMessage(e.Data.Nick + ": The server '" + parameters[1] + "' with address " + FormatBold(parameters[2]) + " (password: " + (pass == "" ? "No" : pass) + ") has been added.", e.Data.Channel, Priority.Low);
        }

        public static void Command_Need(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // With a game present, !need works only while clearPickupTimer exists, which
            // FinishPickup creates for the minimumwait period. With no game, it still works and
            // quotes the lastpu text from settings.
            if (clearPickupTimer == null && currentGame != null)
            {
                SendChannelMessage(e.Data.Nick + ": The " + FormatUnderline("!need") + " command is only to be used after a pickup has filled and teams have been picked! (Did you mean " + FormatUnderline("!promote") + "?)", e.Data.Channel, Priority.Low);
                return;
            }
            System.TimeSpan utc = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
            long currentTime = (long)utc.TotalSeconds;
            // Non-admins must wait 60 seconds after the last successful !need.
            if ((currentTime - lastNeedCommand) < 60 && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": Please do not spam the " + FormatUnderline("!need") + " command.", e.Data.Channel, Priority.Low);
                return;
            }
            if (currentGame == null)
            {
                if (parameters.Length < 2)
                {
                    foreach (string chan in mainCon.GetChannels())
                    {
                        // In channels where the bot is an operator, it clears channel mode N and
                        // sends a notice. Elsewhere it sends a plain channel message.
                        if (mainCon.GetChannelUser(chan, nick).IsOp)
                        {
                            mainCon.RfcMode(chan, "-N", Priority.Critical);
                            SendNotice("New player(s) needed to substitute afk/awol players! The current pickup is " + settings["main"]["lastpu"], chan, Priority.Low);
                        }
                        else
                        {
                            SendChannelMessage("New player(s) needed to substitute afk/awol players! The current pickup is " + settings["main"]["lastpu"], chan, Priority.Low);
                        }
                    }
                    lastNeedCommand = currentTime;
                }
                else
                {
                    try
                    {
                        // int.Parse only checks that the count is a number; the original text is
                        // echoed. A non-number raises FormatException and gets the reply below.
                        int.Parse(parameters[1]);
                        foreach (string chan in mainCon.GetChannels())
                        {
                            if (mainCon.GetChannelUser(chan, nick).IsOp)
                            {
                                mainCon.RfcMode(chan, "-N", Priority.Critical);
                                SendNotice(parameters[1] + " new player(s) needed to substitute afk/awol players! The current pickup is " + settings["main"]["lastpu"], chan, Priority.Low);
                            }
                            else
                            {
                                SendChannelMessage(parameters[1] + " new player(s) needed to substitute afk/awol players! The current pickup is " + settings["main"]["lastpu"], chan, Priority.Low);
                            }
                        }
                        lastNeedCommand = currentTime;
                    }
                    catch (FormatException)
                    {
                        SendChannelMessage(e.Data.Nick + ": " + parameters[1] + " is not a valid number.", e.Data.Channel, Priority.Low);
                    }
                }
            }
            else
            {
                if (parameters.Length < 2)
                {
                    foreach (string chan in mainCon.GetChannels())
                    {
                        // In this branch, a !need sent as the bot itself always goes as a plain
                        // channel message, even where the bot is an operator.
                        if (mainCon.GetChannelUser(chan, nick).IsOp && e.Data.Nick != nick)
                        {
                            mainCon.RfcMode(chan, "-N", Priority.Critical);
                            // Includes the game server's address and, when set, its password in
                            // bold.
                            SendNotice("New player(s) needed to substitute afk/awol players! Join " + FormatBold(currentGame.server.address) + " (pass: " + (currentGame.server.pass == null || currentGame.server.pass == "" ? "None" : FormatBold(currentGame.server.pass)) + ") now!", chan, Priority.Low);
                        }
                        else
                        {
                            SendChannelMessage("New player(s) needed to substitute afk/awol players! Join " + FormatBold(currentGame.server.address) + " (pass: " + (currentGame.server.pass == null || currentGame.server.pass == "" ? "None" : FormatBold(currentGame.server.pass)) + ") now!", chan, Priority.Low);
                        }
                    }
                    lastNeedCommand = currentTime;
                }
                else
                {
                    try
                    {
                        int.Parse(parameters[1]);
                        foreach (string chan in mainCon.GetChannels())
                        {
                            if (mainCon.GetChannelUser(chan, nick).IsOp && e.Data.Nick != nick)
                            {
                                mainCon.RfcMode(chan, "-N", Priority.Critical);
                                SendNotice(parameters[1] + " new player(s) needed to substitute afk/awol players! Join " + FormatBold(currentGame.server.address) + " (pass: " + (currentGame.server.pass == null || currentGame.server.pass == "" ? "None" : FormatBold(currentGame.server.pass)) + ") now!", chan, Priority.Low);
                            }
                            else
                            {
                                SendChannelMessage(parameters[1] + " new player(s) needed to substitute afk/awol players! Join " + FormatBold(currentGame.server.address) + " (pass: " + (currentGame.server.pass == null || currentGame.server.pass == "" ? "None" : FormatBold(currentGame.server.pass)) + ") now!", chan, Priority.Low);
                            }
                        }
                        lastNeedCommand = currentTime;
                    }
                    catch (FormatException)
                    {
                        SendChannelMessage(e.Data.Nick + ": " + parameters[1] + " is not a valid number.", e.Data.Channel, Priority.Low);
                    }
                }
            }
        }
        public static void Command_Owner(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            // With no argument this just reports the owner, unless the bot itself owns the pickup;
            // then the sender takes ownership further down.
            if (parameters.Length < 2 && currentGame.owner.nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": The current pickup owner is " + currentGame.owner.nick + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // Transfer is allowed for the current owner, for admins, or for anyone while the bot
            // holds ownership.
            if (e.Data.Nick != currentGame.owner.nick && !asAdmin && currentGame.owner.nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only the owner of the pickup (" + currentGame.owner.nick + ") can give ownership to someone else.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 2 && currentGame.owner.nick == nick)
            {
                // The bot-owned case with no argument: the sender names themselves.
                parameters = new string[] { parameters[0], e.Data.Nick };
            }
            foreach (Player player in playersList)
            {
                // Case-insensitive nick match against playersList; the new owner does not need to
                // hold a slot.
                if (player.nick.ToUpper() == parameters[1].ToUpper())
                {
                    currentGame.owner = player;
                    foreach (string channel in mainCon.GetChannels())
                    {
                        SendChannelMessage("The owner of the pickup is now " + parameters[1] + ".", channel, Priority.Low);
                    }
                    if (parameters[1] == nick) SendChannelMessage("Anyone may now take ownership by typing " + FormatUnderline("!owner") + ".", e.Data.Channel, Priority.Low); // unless this is the bot
                    // The private note goes to the nick as typed in the command.
                    SendPrivateMessage("You have been made the owner of the current pickup.", parameters[1], Priority.Low);
                    return;
                }
            }
            SendChannelMessage(e.Data.Nick + ": No user with the nick '" + parameters[1] + "' was found on any channel.", e.Data.Channel, Priority.Low);
        }
        public static void Command_Forcepick(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // Allowed for channel operators and for the bot acting internally.
            if (!mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                return;
            }
            // Outside the picking phase this goes to Command_Pick, which replies with its "used
            // after the pickup has begun" message.
            if (!waitingForPick)
            {
                Command_Pick(parameters, true, e);
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. This command will force the current captain (" + captainsList.ElementAt(captainIndexToPick).ToString() + ") to pick the player you specify from the list of open players, i.e. " + FormatUnderline("!forcepick " + nick) + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // Re-issues the pick as if the current captain had sent it, so Command_Pick's turn and
            // captain checks pass for that captain.
            Command_Pick(parameters, true, new IrcEventArgsClone(captainsList.ElementAt(captainIndexToPick).ToString(), e.Data.Channel));
        }
        public static void Command_Ban(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (!mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                // The form's ban list is refreshed even on a refusal.
                UpdateBansList();
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. This command will ban any player that is in the channel (or has been since the bot last connected). Example: " + FormatUnderline("!ban <username> <duration>") + ". Duration is optional (no duration = permanently), and is in the format \"5w4d3h2m1s\".", e.Data.Channel, Priority.Low);
                UpdateBansList();
                return;
            }
            if (parameters[1] == nick)
            {
                SendChannelMessage(">:[", e.Data.Channel, Priority.Low);
                UpdateBansList();
                return;
            }
            // 0 means permanent. A duration such as "1h30m" becomes now + 5400 seconds.
            long banExpireTime = 0;
            if (parameters.Length > 2)
            {
                try
                {
                    TimeSpan utc = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
                    long currentTime = (long)utc.TotalSeconds;
                    // ConvertToSeconds throws FormatException on a non-numeric piece, which is
                    // caught just below.
                    banExpireTime = ConvertToSeconds(parameters[2]) + currentTime;
                }
                catch (FormatException)
                {
                    SendChannelMessage(e.Data.Nick + ": Invalid time! Time strings are in the format \"5w4d3h2m1s\" (meaning 5 weeks + 4 days + 3 hours + 2 minutes + 1 second) and there must not be a space between each component (i.e \"1h30m\", NOT \"1h 30m\").", e.Data.Channel, Priority.Low);
                    return;
                }
            }
            Player banned = null;
            // Only nicks present in playersList can be banned, matched case-insensitively.
            foreach (Player player in playersList)
            {
                if (player.nick.ToUpper() == parameters[1].ToUpper())
                {
                    banned = player;
                    break;
                }
            }
            if (banned == null)
            {
                SendChannelMessage(e.Data.Nick + ": Sorry, no player with the nick '" + parameters[1] + "' was found.", e.Data.Channel, Priority.Low);
                return;
            }
            // Channel operators can be banned only by the bot itself.
            if (mainCon.GetChannelUser(e.Data.Channel, banned.nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": You cannot ban a channel admin.", e.Data.Channel, Priority.Low);
                return;
            }
            bool alreadyExists = false;
            foreach (KeyData key in settings["bans"])
            {
                if (key.KeyName == banned.nick)
                {
                    alreadyExists = true;
                    break;
                }
            }
            // Keys are stored with '-' turned into '_', the same form ProcessIRCCommand compares
            // against. Both the nick and the hostmask get a key.
            if (!alreadyExists) settings["bans"].AddKey(banned.nick.Replace('-', '_'));
            alreadyExists = false;
            foreach (KeyData key in settings["bans"])
            {
                if (key.KeyName == banned.hostmask)
                {
                    alreadyExists = true;
                    break;
                }
            }
            if (!alreadyExists) settings["bans"].AddKey(banned.hostmask.Replace('-', '_'));
            // Both keys hold the same expiry value.
            settings["bans"][banned.nick.Replace('-', '_')] = banExpireTime.ToString();
            settings["bans"][banned.hostmask.Replace('-', '_')] = banExpireTime.ToString();
            // Saved at once, so the ban survives a restart.
            parser.SaveFile("settings.ini", settings);
            SendChannelMessage(e.Data.Nick + ": " + banned.nick + " (" + banned.hostmask + ") has been banned " + (banExpireTime <= 0 ? "permanently." : "until " + new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(banExpireTime).ToString() + "."), e.Data.Channel, Priority.Low);
            // With banbans on, a permanent bot ban also sets channel bans on the nick and hostmask
            // and kicks the player, in every joined channel.
            if (bool.Parse(settings["main"]["banbans"]) && banExpireTime == 0)
            {
                foreach (string channel in mainCon.GetChannels())
                {
                    SendServerMessage(Rfc2812.Mode(channel, "+b " + banned.nick), Priority.Low);
                    SendServerMessage(Rfc2812.Mode(channel, "+b " + banned.hostmask), Priority.Low);
                    SendServerMessage(Rfc2812.Kick(channel, banned.nick), Priority.Low);
                }
            }
            // Removes the banned player from the current pickup the same way as a departure would.
            CheckPlayerLeft(banned.nick);
            UpdateBansList();
        }
        public static void Command_Unban(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (!mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                UpdateBansList();
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. This command will unban any player that is currently banned and has been in the channel since the bot first connected. Example: " + FormatUnderline("!unban <name>") + ".", e.Data.Channel, Priority.Low);
                UpdateBansList();
                return;
            }
            // The target must still be in playersList; bans for nicks that are no longer seen
            // cannot be lifted here.
            Player unbanned = null;
            foreach (Player player in playersList)
            {
                if (player.nick.ToUpper() == parameters[1].ToUpper())
                {
                    unbanned = player;
                    break;
                }
            }
            if (unbanned == null)
            {
                SendChannelMessage(e.Data.Nick + ": Sorry, no player with the nick '" + parameters[1] + "' was found.", e.Data.Channel, Priority.Low);
                return;
            }
            bool wasFound = false;
            foreach (KeyData key in settings["bans"])
            {
                // The nick key and the hostmask key are looked up and removed separately, with a
                // reply for each.
                if (key.KeyName == unbanned.nick.Replace('-', '_'))
                {
                    wasFound = true;
                    break;
                }
            }
            if (wasFound)
            {
                settings["bans"].RemoveKey(unbanned.nick.Replace('-', '_'));
                SendChannelMessage("Ban removed for '" + unbanned.nick + "'.", e.Data.Channel, Priority.Low);
            }
            else SendChannelMessage("(No ban was found for the nick '" + unbanned.nick + "')", e.Data.Channel, Priority.Low);
            wasFound = false;
            foreach (KeyData key in settings["bans"])
            {
                if (key.KeyName == unbanned.hostmask.Replace('-', '_'))
                {
                    wasFound = true;
                    break;
                }
            }
            if (wasFound)
            {
                settings["bans"].RemoveKey(unbanned.hostmask.Replace('-', '_'));
                SendChannelMessage("Ban removed for '" + unbanned.hostmask + "'.", e.Data.Channel, Priority.Low);
            }
            else SendChannelMessage("(No ban was found for the hostmask '" + unbanned.hostmask + "')", e.Data.Channel, Priority.Low);
            // Saved even when nothing was removed.
            parser.SaveFile("settings.ini", settings);
            UpdateBansList();
        }
        public static void Command_Help(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            SendChannelMessage(e.Data.Nick + ": Online help can be found at: " + BATTLEBOT_HOME_URL + "/helpIndex.htm", e.Data.Channel, Priority.Low);
        }
        public static void Command_Version(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // Replies with the version string set in Main.
            SendChannelMessage(e.Data.Nick + ": BattleBot IRC pickup bot created by Sam 'Rook' Carter. Web: " + BATTLEBOT_HOME_URL + " (" + BATTLEBOT_VERSION_NUMBER + ")", e.Data.Channel, Priority.Low);
        }
        public static void Command_Cancel(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running, currently.", e.Data.Channel, Priority.Low);
                return;
            }
            // Same rule as Command_Map: non-admins must be known, and in ownersmode they must be
            // the owner.
            if (!asAdmin)
            {
                Player ownerObj = null;
                foreach (Player player in playersList)
                {
                    if (player.nick == e.Data.Nick)
                    {
                        ownerObj = player;
                        break;
                    }
                }
                if (ownerObj == null)
                {
                    SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can cancel the pickup!", e.Data.Channel, Priority.Low);
                    return;
                }
                if (ownerObj != currentGame.owner && bool.Parse(settings["main"]["ownersmode"]))
                {
                    SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can cancel the pickup!", e.Data.Channel, Priority.Low);
                    return;
                }
            }
            // A pending clear is stopped so it cannot fire against a later pickup. ClearPickup
            // then resets the game, the vote and the per-player state.
            if (clearPickupTimer != null) clearPickupTimer.Stop();
            ClearPickup();
            foreach (string channel in mainCon.GetChannels())
            {
                // When the sender is the bot (from pickupTimeoutTimer_Elapsed), the message
                // reports a timeout instead.
                if (e.Data.Nick != nick) SendChannelMessage("The pickup was cancelled by " + e.Data.Nick + ".", channel, Priority.AboveMedium);
                else SendChannelMessage("The pickup timed out before it was filled.", channel, Priority.Low);
            }
        }
        public static void Command_Vote(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. This command lets you vote for the map you wish to play on when a mapvote is running. Example:" + FormatUnderline("!vote <mapname>") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            Player voter = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Data.Nick)
                {
                    voter = player;
                    break;
                }
            }
            if (voter == null) return; // this should NEVER happen
            bool playerInGame = false;
            foreach (Position pos in currentGame.positions)
            {
                if (pos.player == null) continue;
                if (pos.player == voter)
                {
                    playerInGame = true;
                    break;
                }
            }
            // Only players holding a slot may vote; mapvoteTimer_Elapsed applies the same rule
            // when counting.
            if (!playerInGame)
            {
                SendChannelMessage(e.Data.Nick + ": You must be in the pickup to vote for a map.", e.Data.Channel, Priority.Low);
                return;
            }
            if (mapvoteTimer == null) Command_SMV(parameters, asAdmin, e); // attempt to start a mapvote
            // Command_SMV does its own permission checks and may reply with an error. Success is
            // detected only by mapvoteTimer becoming non-null.
            if (mapvoteTimer == null) return; // mapvote still didn't start
            if (!currentGame.gametype.mapList.ToUpper().Contains(parameters[1].ToUpper()) && bool.Parse(settings["main"]["forcemaps"]) == true)
            {
                SendChannelMessage(e.Data.Nick + ": That map is not on the maplist for the gametype '" + currentGame.gametype.ToString() + "'. Use the command " + FormatUnderline("!list maps " + currentGame.gametype.ToString()) + " to view the possible maps.", e.Data.Channel, Priority.Low);
                return;
            }
            // Stored upper-case, so votes for the same map in different case count together. A
            // later vote from the same player replaces the earlier one.
            voter.mapVote = parameters[1].ToUpper();
            SendChannelMessage(e.Data.Nick + ": Your vote for the map '" + parameters[1] + "' has been counted.", e.Data.Channel, Priority.Low);
        }
        public static void Command_SMV(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            // A repeat vote is refused only when all of these hold: a vote already happened,
            // multiplemapvotes is off, the map is no longer the "??? (TBD)" placeholder, and the
            // sender is not an admin.
            if (currentGame.mapvoteAlreadyCalled && !bool.Parse(settings["main"]["multiplemapvotes"]) && currentGame.map != "??? (TBD)" && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": This pickup has already had a mapvote.", e.Data.Channel, Priority.Low);
                return;
            }
            if (!bool.Parse(settings["main"]["allowmapvotes"]) && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": Mapvoting is currently disabled.", e.Data.Channel, Priority.Low);
                return;
            }
            // Admins may start another vote while one runs; StartMapvote then replaces
            // mapvoteTimer with a new timer.
            if (mapvoteTimer != null && !asAdmin)
            {
                SendChannelMessage(e.Data.Nick + ": A mapvote is already currently running.", e.Data.Channel, Priority.Low);
                return;
            }
            // Non-admins must hold a slot to start a vote.
            if (!asAdmin)
            {
                Player voter = null;
                foreach (Player player in playersList)
                {
                    if (player.nick == e.Data.Nick)
                    {
                        voter = player;
                        break;
                    }
                }
                if (voter == null) return; // this should NEVER happen
                bool playerInGame = false;
                foreach (Position pos in currentGame.positions)
                {
                    if (pos.player == null) continue;
                    if (pos.player == voter)
                    {
                        playerInGame = true;
                        break;
                    }
                }
                if (!playerInGame)
                {
                    SendChannelMessage(e.Data.Nick + ": You must be in the pickup to start a mapvote.", e.Data.Channel, Priority.Low);
                    return;
                }
            }
            // if you've got this far, all is in order
            StartMapvote();
        }
        public static void Command_Captain(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            if (!currentGame.gametype.captainMode)
            {
                SendChannelMessage(e.Data.Nick + ": The currently running gametype (" + currentGame.gametype.ToString() + ") doesn't require captains.", e.Data.Channel, Priority.Low);
                return;
            }
            // Captaincy can no longer be changed once captains have been chosen and picking runs.
            if (waitingForPick)
            {
                SendChannelMessage(e.Data.Nick + ": It is too late to change captaincy status now!", e.Data.Channel, Priority.Low);
                return;
            }
            Player thisPlayer = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Data.Nick)
                {
                    thisPlayer = player;
                    break;
                }
            }
            if (thisPlayer == null) return; // this should never happen
            bool isInCurrentGame = false;
            foreach (Position pos in currentGame.positions)
            {
                if (pos.player == null) continue;
                if (pos.player == thisPlayer)
                {
                    isInCurrentGame = true;
                    break;
                }
            }
            if (!isInCurrentGame)
            {
                SendChannelMessage(e.Data.Nick + ": You must be in the pickup to elect to become a captain.", e.Data.Channel, Priority.Low);
                return;
            }
            // Toggles: a second !captain withdraws the player.
            thisPlayer.isCaptain = !thisPlayer.isCaptain;
            if (thisPlayer.isCaptain)
            {
                SendChannelMessage(e.Data.Nick + ": You may now be picked as a team captain when the pickup starts.", e.Data.Channel, Priority.Low);
                // If the pickup already started but StartPickup was waiting for enough captains,
                // the volunteer who completes the count triggers the start timer after 2 seconds.
                if (pickupStarted)
                {
                    int numCapsReady = 0;
                    foreach (Position position in currentGame.positions)
                    {
                        if (position.player == null) continue;
                        if (position.player.isCaptain) numCapsReady++;
                    }
                    if (numCapsReady >= currentGame.teams)
                    {
                        System.Timers.Timer startPickupTimer = new System.Timers.Timer(2000);
                        startPickupTimer.AutoReset = false;
                        startPickupTimer.Elapsed += new ElapsedEventHandler(startPickupTimer_Elapsed);
                        startPickupTimer.Start();
                    }
                }
                return;
            }
            SendChannelMessage(e.Data.Nick + ": You will no longer be picked as a team captain.", e.Data.Channel, Priority.Low);
        }
        public static void Command_Pick(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // Picking is only possible between captain selection and FinishPickup.
            if (!waitingForPick)
            {
                SendChannelMessage(e.Data.Nick + ": " + FormatUnderline("!pick") + " is used to pick a player after the pickup has begun.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": You need to use this command to pick a player for your team, example: " + FormatUnderline("!pick <player>") + " where <player> is the name of a player in the pickup. (You can also use part of a nick, i.e. '" + FormatUnderline("!pick " + nick.Substring(2,3)) + "' to pick '" + nick + "'.", e.Data.Channel, Priority.Low);
                return;
            }
            // Turn check by nick against the captain at captainIndexToPick.
            if (captainsList.ElementAt(captainIndexToPick).nick != e.Data.Nick)
            {
                SendChannelMessage(e.Data.Nick + ": It is not your turn to pick.", e.Data.Channel, Priority.Low);
                return;
            }
            Player thisPlayer = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Data.Nick && player.isCaptain)
                {
                    thisPlayer = player;
                    break;
                }
            }
            if (thisPlayer == null)
            {
                SendChannelMessage(e.Data.Nick + ": You are not a team captain!", e.Data.Channel, Priority.Low);
                return;
            }
            // try to find which player the captain means (this supports players including nick but not being it, i.e. !pick KAT will pick KATE, if KAT itself (Capitals are ignored)
            Player pickedPlayer = null;
            Position pickedPlayerPosition = null;
            // Scans slots for unpicked players (teamID 0) whose nick contains the argument,
            // case-insensitively. An exact match wins at once. Otherwise, a second partial match
            // before any exact one is reported as ambiguous. For example, with KATE and KATY open,
            // "kat" is ambiguous and "kate" picks KATE.
            foreach (Position position in currentGame.positions)
            {
                if (position.player == null) continue;
                if (!(position.player.nick.ToUpper().Contains(parameters[1].ToUpper()) || position.player.nick.ToUpper() == parameters[1].ToUpper()) || position.player.teamID != 0) continue;
                if (position.player.nick.ToUpper() == parameters[1].ToUpper())
                {
                    pickedPlayer = position.player;
                    pickedPlayerPosition = position;
                    break;
                }
                if (pickedPlayer != null)
                {
                    SendChannelMessage(e.Data.Nick + ": Ambiguous choice between '" + pickedPlayer.ToString() + "' and '" + position.player.nick + "'.", e.Data.Channel, Priority.Low);
                    return;
                }
                pickedPlayer = position.player;
                pickedPlayerPosition = position;
            }
            if (pickedPlayer == null)
            {
                SendChannelMessage(e.Data.Nick + ": No matching player found!", e.Data.Channel, Priority.Low);
                return;
            }
            if (pickedPlayer.teamID != 0)
            {
                SendChannelMessage(e.Data.Nick + ": '" + pickedPlayer.nick + "' has already been picked!", e.Data.Channel, Priority.Low);
                return;
            }
            // count how many players of this position are already on the players team
            int thisCaptainsTeam = 0;
            // Counts players already on the picking captain's team in the picked player's
            // position, the captain included when they play that position.
            foreach (Position position in currentGame.positions)
            {
                if (position.player == null) continue;
                if (position.player.teamID == thisPlayer.teamID && position.positionName == pickedPlayerPosition.positionName) thisCaptainsTeam++;
            }
            // what's the maximum amount a team can have of this position
            int teamsMaximum = 0;
            // The gametype's per-team count for this position.
            foreach (PositionStruct posStruct in currentGame.gametype.positionArray)
            {
                if (posStruct.position == pickedPlayerPosition.positionName)
                {
                    teamsMaximum = posStruct.numberOf;
                    break;
                }
            }
            int numLeftOverOfThatPos = 0;
            foreach (Position position in currentGame.positions)
            {
                if (position.positionName == pickedPlayerPosition.positionName)
                {
                    if (position.player == null) numLeftOverOfThatPos++;
                }
            }
            // Open slots of this position are split evenly across teams and taken off the cap, so
            // an early-started pickup stays balanced. For example, numberOf 3 with 2 teams and 2
            // open slots gives a cap of 3 - 2/2 = 2.
            numLeftOverOfThatPos = numLeftOverOfThatPos / currentGame.teams;
            teamsMaximum -= numLeftOverOfThatPos;
            if (!(thisCaptainsTeam < teamsMaximum))
            {
                SendChannelMessage(e.Data.Nick + ": You already have " + teamsMaximum + " " + ((teamsMaximum > 1) ? (pickedPlayerPosition.positionName.EndsWith("s") ? pickedPlayerPosition.positionName : pickedPlayerPosition.positionName + "s") : pickedPlayerPosition.positionName) + " on your team, please pick someone else!", e.Data.Channel, Priority.Low);
                return;
            }
            // Joining means copying the captain's teamID. NextCaptainPick then moves the turn on,
            // and may hand the last open player over and finish the pickup.
            pickedPlayer.teamID = thisPlayer.teamID;
            NextCaptainPick();
        }
        public static void Command_Say(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (parameters.Length < 3)
            {
                SendChannelMessage(e.Data.Nick + ": !say <who> <what>, i.e. !say " + e.Data.Nick + " You smell", e.Data.Channel, Priority.Low);
                return;
            }
            if (!mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                return;
            }
            string message = "";
            // Words from index 2 on are joined with single spaces, leaving a trailing space.
            for (int i = 2; i < parameters.Length; i++)
            {
                message += parameters.ElementAt(i) + " ";
            }
            // parameters[1] can be a channel or a nick; the text goes out as a plain message.
            mainCon.SendMessage(SendType.Message, parameters[1], message, Priority.Low);
            SendChannelMessage(e.Data.Nick + ": Message sent to " + parameters[1] + ".", e.Data.Channel, Priority.Low);
        }
        public static void Command_Promote(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // A promotewait of 0 disables !pro entirely.
            if (!(ConvertToSeconds(settings["main"]["promotewait"]) > 0))
            {
                SendChannelMessage(e.Data.Nick + ": The " + FormatUnderline("!promote") + " command is disabled on this bot, sorry!", e.Data.Channel, Priority.Low);
                return;
            }
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            // Only a pickup with open slots can be promoted.
            if (!(currentGame.TotalSlots() - currentGame.FilledSlots() > 0))
            {
                SendChannelMessage(e.Data.Nick + ": The pickup has already filled!", e.Data.Channel, Priority.Low);
                return;
            }
            System.TimeSpan utc = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
            long currentTime = (long)utc.TotalSeconds;
            // One promotion per promotewait period, shared by all users, admins included.
            if ((currentTime - lastPromote) < ConvertToSeconds(settings["main"]["promotewait"]))
            {
                SendChannelMessage(e.Data.Nick + ": You cannot promote more than once every " + settings["main"]["promotewait"] + ". Please wait a while.", e.Data.Channel, Priority.Low);
                return;
            }
            foreach (string channel in mainCon.GetChannels())
            {
                string promoteMessage = "There are currently " + (currentGame.TotalSlots() - currentGame.FilledSlots()).ToString() + " slots remaining to be filled in a " + currentGame.gametype.ToString() + " pickup on " + currentGame.map + "! Type " + FormatUnderline("!join") + " in " + channel + " to join now!";
                // In channels with mode N set, the promotion is sent as a plain message asking
                // admins to remove that mode. Elsewhere it goes as a channel notice with an ignore
                // hint.
                if (mainCon.GetChannel(channel).Mode.Contains('N')) SendChannelMessage(promoteMessage + " " + FormatColor("(Admins: Please make this channel -N.)", "06"), channel, Priority.Low);
                else mainCon.RfcNotice(channel, promoteMessage + " " + FormatColor("/ignore " + nick + " -n to stop getting this.", "06"));
            }
            lastPromote = currentTime;
        }
        public static void Command_Last(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            // Reads the lastpu text that FinishPickup writes.
            SendChannelMessage(e.Data.Nick + ": The last pickup was " + settings["main"]["lastpu"], e.Data.Channel, Priority.Low);
        }
        public static void Command_Forceadd(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (!mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                return;
            }
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 3)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. This command will foircibly add any player that is in the channel to the pickup, in the position you specify. Example: " + FormatUnderline("!forceadd <player> <position>") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // The bot's own nick cannot be force-added.
            if (parameters[1].ToUpper() == nick.ToUpper())
            {
                SendChannelMessage(">:[", e.Data.Channel, Priority.Low);
                return;
            }
            Player thisPlayer = null;
            foreach (Player player in playersList)
            {
                if (player.nick.ToUpper() == parameters[1].ToUpper())
                {
                    thisPlayer = player;
                    break;
                }
            }
            if (thisPlayer == null)
            {
                SendChannelMessage(e.Data.Nick + ": That player is not on any pickup channels.", e.Data.Channel, Priority.Low);
                return;
            }
            bool playerInGame = false;
            foreach (Position pos in currentGame.positions)
            {
                if (pos.player == null) continue;
                if (pos.player == thisPlayer)
                {
                    playerInGame = true;
                    break;
                }
            }
            if (playerInGame)
            {
                SendChannelMessage(e.Data.Nick + ": That player is already in the pickup.", e.Data.Channel, Priority.Low);
                return;
            }
            // playerInGame is reused here as an "on a channel" flag. It is false at this point and
            // becomes true if the target is in any joined channel.
            foreach (string channel in mainCon.GetChannels())
            {
                if (mainCon.IsJoined(channel, thisPlayer.nick))
                {
                    playerInGame = true;
                    break;
                }
            }
            if (!playerInGame)
            {
                SendChannelMessage(e.Data.Nick + ": That player is not on any pickup channels.", e.Data.Channel, Priority.Low);
                return;
            }
            // Joins on the target's behalf with asAdmin true. Command_Join's started and full
            // checks still apply, and its replies go to the target's nick in this channel.
            Command_Join(new string[2] { "!join", parameters[2] }, true, new IrcEventArgsClone(thisPlayer.nick, e.Data.Channel));
        }
        public static void Command_Forcerem(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (!mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                return;
            }
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": There is no pickup running currently.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. This command will foircibly remove (kick) any player from the pickup. Example: " + FormatUnderline("!forcerem <player>") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters[1].ToUpper() == nick.ToUpper())
            {
                SendChannelMessage(">:[", e.Data.Channel, Priority.Low);
                return;
            }
            Player removedPlayer = null;
            foreach (Player player in playersList)
            {
                if (player.nick.ToUpper() == parameters[1].ToUpper())
                {
                    removedPlayer = player;
                    break;
                }
            }
            // Falls back to the slot's nick for players no longer in playersList, as
            // Command_Remove does.
            if (removedPlayer == null)
            {
                foreach (Position pos in currentGame.positions)
                {
                    if (pos.player != null)
                    {
                        if (pos.player.nick.ToUpper() == parameters[1].ToUpper())
                        {
                            removedPlayer = pos.player;
                            break;
                        }
                    }
                }
            }
            if (removedPlayer == null)
            {
                SendChannelMessage(e.Data.Nick + ": That player is not on any pickup channels.", e.Data.Channel, Priority.Low);
                return;
            }
            bool playerInGame = false;
            foreach (Position pos in currentGame.positions)
            {
                if (pos.player != null)
                {
                    if (pos.player == removedPlayer)
                    {
                        playerInGame = true;
                        break;
                    }
                }
            }
            if (!playerInGame)
            {
                SendChannelMessage(e.Data.Nick + ": That player is not in the pickup.", e.Data.Channel, Priority.Low);
                return;
            }
            // Delegates to Command_Remove as the target. Removal is still refused if the pickup is
            // full or already started.
            Command_Remove(new string[1] { "!remove" }, true, new IrcEventArgsClone(removedPlayer.nick, e.Data.Channel));
        }
        public static void Command_List(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. Please specify whether you want to " + FormatUnderline("!list gametypes") + ", " + FormatUnderline("!list maps") + ", " + FormatUnderline("!list servers") + ", or " + FormatUnderline("!list bans") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            // Only the first letter of the subcommand matters: B for bans, G for gametypes, M for
            // maps, S for servers.
            if (parameters[1].ToUpper().StartsWith("B"))
            {
                string bans = "";
                foreach (KeyData ban in settings["bans"])
                {
                    // Lists every ban key, including expired ones; values are not shown.
                    bans += ban.KeyName + ", ";
                }
                SendChannelMessage(e.Data.Nick + ": " + (bans == "" ? "No bans currently" : bans.TrimEnd(new char[2] { ' ', ',' })), e.Data.Channel, Priority.Low);
            }
            else if (parameters[1].ToUpper().StartsWith("G"))
            {
                // reply starts as null, and null + string gives the string, so the first item gets
                // no leading comma. With no gametypes loaded, the reply is empty after the nick.
                string reply = null;
                foreach (Gametype type in gametypesList)
                {
                    if (reply == null) reply += type.ToString();
                    else reply += ", " + type.ToString();
                }
                SendChannelMessage(e.Data.Nick + ": " + reply, e.Data.Channel, Priority.Low);
            }
            else if (parameters[1].ToUpper().StartsWith("M"))
            {
                string gametypeToUse = null;
                // An explicit gametype is upper-cased; the match below upper-cases both sides.
                if (parameters.Length > 2) gametypeToUse = parameters[2].ToUpper();
                else if (currentGame != null) gametypeToUse = currentGame.gametype.ToString();
                else
                {
                    string defaultType = null;
                    if (gametypesList.Count > 0) defaultType = gametypesList.ElementAt(0).ToString();
                    else defaultType = "DM";
                    SendChannelMessage(e.Data.Nick + ": Invalid syntax. Please specify the gametype you wish to view the maplist for, i.e. " + FormatUnderline("!list maps " + defaultType) + ".", e.Data.Channel, Priority.Low);
                    return;
                }
                foreach (Gametype type in gametypesList)
                {
                    if (type.ToString().ToUpper() == gametypeToUse.ToUpper())
                    {
                        SendChannelMessage(e.Data.Nick + ": " + (type.mapList == "" ? "No maplist set!" : type.mapList), e.Data.Channel, Priority.Low);
                        return;
                    }
                }
                SendChannelMessage(e.Data.Nick + ": No such gametype '" + gametypeToUse + "'.", e.Data.Channel, Priority.Low);
            }
            else if (parameters[1].ToUpper().StartsWith("S"))
            {
                string reply = null;
                // prioritise admin-approved servers, but only if a gametype hasn't been specified
                if (parameters.Length > 2) // check with the gametype
                {
                    // Servers are filtered by a substring test on their gametypes text. Approved
                    // servers come first and in bold, then the rest.
                    bool typeExists = false;
                    foreach (Gametype type in gametypesList)
                    {
                        if (type.ToString().ToUpper() == parameters[2].ToUpper())
                        {
                            typeExists = true;
                            SendChannelMessage(e.Data.Nick + ": Listing servers that run the gametype '" + type.ToString() + "':", e.Data.Channel, Priority.Low);
                            foreach (Server server in serversList)
                            {
                                if (server.adminApproved == false) continue;
                                if (!server.gametypes.Contains(type.ToString())) continue;
                                // this one checks out
                                if (reply == null) reply += FormatBold(server.ToString());
                                else reply += ", " + FormatBold(server.ToString());
                            }
                            foreach (Server server in serversList)
                            {
                                // cycle through the non-admin approved servers
                                if (server.adminApproved == true) continue;
                                if (!server.gametypes.Contains(type.ToString())) continue;
                                // this one checks out
                                if (reply == null) reply += server.ToString();
                                else reply += ", " + server.ToString();
                            }
                        }
                    }
                    if (!typeExists)
                    {
                        SendChannelMessage(e.Data.Nick + ": No such gametype '" + parameters[2] + "'.", e.Data.Channel, Priority.Low);
                        return;
                    }
                }
                else // check without the gametype
                {
                    foreach (Server server in serversList)
                    {
                        if (server.adminApproved == false) continue;
                        // this one checks out
                        if (reply == null) reply += FormatBold(server.ToString());
                        else reply += ", " + FormatBold(server.ToString());
                    }
                    foreach (Server server in serversList)
                    {
                        // cycle through the non-admin approved servers
                        if (server.adminApproved == true) continue;
                        // this one checks out
                        if (reply == null) reply += server.ToString();
                        else reply += ", " + server.ToString();
                    }
                }
                // Covers both an empty server list and no server matching the gametype.
                if (reply == null || reply == "") reply = FormatColor("[[No servers found]]", "06");
                SendChannelMessage(e.Data.Nick + ": " + reply + " (use " + FormatUnderline("!server <name>") + " to see more info about any server)", e.Data.Channel, Priority.Low);
            }
            else
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. Please specify whether you want to " + FormatUnderline("!list gametypes") + ", " + FormatUnderline("!list maps") + ", or " + FormatUnderline("!list servers") + ".", e.Data.Channel, Priority.Low);
            }
        }
        public static void Command_Topic(string[] parameters, bool asAdmin, IrcEventArgsClone e)
        {
            if (!mainCon.GetChannelUser(e.Data.Channel, e.Data.Nick).IsOp && e.Data.Nick != nick)
            {
                SendChannelMessage(e.Data.Nick + ": Only channel admins can do that.", e.Data.Channel, Priority.Low);
                return;
            }
            if (parameters.Length < 2)
            {
                SendChannelMessage(e.Data.Nick + ": Invalid syntax. Please specify what you wish to change the topic to, i.e. " + FormatUnderline("!topic Here is the new channel topic") + ".", e.Data.Channel, Priority.Low);
                return;
            }
            bool alreadyExists = false;
            foreach (KeyData key in settings["topics"])
            {
                // The INI key is the channel name without its first character, e.g. "#pickup" is
                // stored as "pickup".
                if (key.KeyName == e.Data.Channel.Remove(0, 1))
                {
                    alreadyExists = true;
                    break;
                }
            }
            if (!alreadyExists) settings["topics"].AddKey(e.Data.Channel.Remove(0, 1));
            string topic = null;
            // Arguments from index 1 on are joined with single spaces.
            for (int param = 1; param < parameters.Length; param++)
            {
                topic += (param > 1 ? " " : "") + parameters[param];
            }
            settings["topics"][e.Data.Channel.Remove(0, 1)] = topic;
            // The topic is applied now only when no pickup is running; it is saved either way.
            if (currentGame == null) SendServerMessage(Rfc2812.Topic(e.Data.Channel, topic), Priority.Low);
            parser.SaveFile("settings.ini", settings);
            SendChannelMessage(e.Data.Nick + ": Default topic set.", e.Data.Channel, Priority.Low);
        }
        #endregion

        /// <summary>
        /// Handles a player leaving, called on kick, part or quit, after a ban, and after channel
        /// sync. If they owned the pickup, ownership goes to the first other slot holder, or to the
        /// bot if there is none. If they hold a slot, they are force-removed, acting as the bot.
        /// </summary>
        public static void CheckPlayerLeft(string playerName)
        {
            if (currentGame == null) return;
            // Every action below is issued in the first joined channel, so nothing happens while
            // the bot is in none.
            if (!(mainCon.GetChannels().Length > 0)) return;
            Player leftPlayer = null;
            foreach (Player player in playersList)
            {
                if (player.nick == playerName)
                {
                    leftPlayer = player;
                    break;
                }
            }
            if (leftPlayer == null)
            {
                foreach (Position pos in currentGame.positions)
                {
                    if (pos.player != null)
                    {
                        if (pos.player.nick == playerName)
                        {
                            leftPlayer = pos.player;
                            break;
                        }
                    }
                }
            }
            if (leftPlayer == null) return; // this should NEVER happen
            // Clearing lastMessage lets the player repeat their last command straight after
            // rejoining, without hitting the repeat check in ProcessIRCCommand.
            leftPlayer.lastMessage = "";
            if (leftPlayer == currentGame.owner)
            {
                foreach (Position position in currentGame.positions)
                {
                    if (position.player == null) continue;
                    if (position.player != leftPlayer)
                    {
                        string[] parameters = { "owner", position.player.nick};
                        // Runs as the bot with asAdmin true, so Command_Owner's permission check
                        // passes.
                        Command_Owner(parameters, true, new IrcEventArgsClone(nick, mainCon.GetChannels()[0]));
                        break;
                    }
                }
            }
            // Still the owner here only if no other slot holder was found, so the bot takes
            // ownership and anyone may claim it.
            if (leftPlayer == currentGame.owner)
            {
                string[] parameters = { "owner", nick };
                Command_Owner(parameters, true, new IrcEventArgsClone(nick, mainCon.GetChannels()[0]));
            }
            foreach (Position position in currentGame.positions)
            {
                if (position.player == null) continue;
                if (position.player == leftPlayer)
                {
                    string[] parameters = { "forcerem", leftPlayer.nick };
                    // Command_Forcerem accepts the bot by nick equality and finds departed players
                    // by slot nick. As with any removal, a full or started pickup keeps the slot.
                    Command_Forcerem(parameters, true, new IrcEventArgsClone(nick, mainCon.GetChannels()[0]));
                    UpdateCurrentPickup();
                    UpdatePlayersList();
                    return;
                }
            }
        }
        /// <summary>
        /// Broadcasts the one-line status to every joined channel, then refreshes the form's pickup
        /// label.
        /// </summary>
        public static void AllStatus()
        {
            foreach (string channel in mainCon.GetChannels())
            {
                SendChannelMessage(GetQuickstatusString(), channel, Priority.AboveMedium);
            }
            UpdateCurrentPickupExceptGametypesBox();
        }
        public static string GetQuickstatusString()
        {
            if (currentGame == null) return "There is no pickup running currently.";
            // Shows gametype, map and filled/total slots without naming players.
            return "Current pickup status: " + FormatColor(currentGame.gametype.name + " on " + currentGame.map + ": (" + currentGame.FilledSlots() + "/" + currentGame.TotalSlots() + ")", "04") + " ...Use " + FormatUnderline("!status") + " to view the full pickup status.";
        }
        /// <summary>
        /// Handles !start. The owner (in ownersmode) or an admin may start before the pickup is
        /// full, but only if each position's filled count divides evenly by the team count. For
        /// example, with 2 teams, 3 Attackers and 2 Defenders filled fails on Attackers (3 % 2 =
        /// 1).
        /// </summary>
        public static void PickupCheckFull(bool asAdmin, IrcEventArgsClone e)
        {
            if (currentGame == null)
            {
                SendChannelMessage(e.Data.Nick + ": " + FormatUnderline("!start") + " is used to force a pickup in progress to start. Use " + FormatUnderline("!new") + " to create a new pickup.", e.Data.Channel, Priority.Low);
                return;
            }
            if (!asAdmin)
            {
                Player ownerObj = null;
                foreach (Player player in playersList)
                {
                    if (player.nick == e.Data.Nick)
                    {
                        ownerObj = player;
                        break;
                    }
                }
                if (ownerObj == null)
                {
                    SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can force a pickup to start!", e.Data.Channel, Priority.Low);
                    return;
                }
                if (ownerObj != currentGame.owner && bool.Parse(settings["main"]["ownersmode"]))
                {
                    SendChannelMessage(e.Data.Nick + ": Only the pickup owner (" + currentGame.owner.ToString() + ") can force a pickup to start!", e.Data.Channel, Priority.Low);
                    return;
                }
            }
            // An empty pickup cannot be started.
            if (!(currentGame.FilledSlots() > 0))
            {
                SendChannelMessage(e.Data.Nick + ": There are currently no players in the pickup.", e.Data.Channel, Priority.Low);
            }
            else
            {
                // Counts filled slots per position name, using fresh PositionStruct objects as
                // counters.
                List<PositionStruct> positionsToCheck = new List<PositionStruct>();
                foreach (Position position in currentGame.positions)
                {
                    if (position.player != null)
                    {
                        PositionStruct posStruct = null;
                        foreach (PositionStruct thisPositionStruct in positionsToCheck)
                        {
                            if (thisPositionStruct.position == position.positionName)
                            {
                                posStruct = thisPositionStruct;
                                break;
                            }
                        }
                        if (posStruct == null)
                        {
                            posStruct = new PositionStruct(position.positionName, 0);
                            positionsToCheck.Add(posStruct);
                        }
                        posStruct.numberOf += 1;
                    }
                }
                foreach (PositionStruct posStruct in positionsToCheck)
                {
                    if (posStruct.numberOf % currentGame.teams != 0)
                    {
                        SendChannelMessage(e.Data.Nick + ": The current pickup layout would not create " + currentGame.teams + " balanced teams.", e.Data.Channel, Priority.Low);
                        return;
                    }
                }
                StartPickup();
            }
        }
        /// <summary>
        /// Called after joins and gametype changes; it starts the pickup only when every slot is
        /// filled. currentGame must be non-null.
        /// </summary>
        public static void PickupCheckFull()
        {
            if (!(currentGame.FilledSlots() < currentGame.TotalSlots())) StartPickup();
        }
        public static void StartPickup()
        {
            // The pickup can no longer time out once it starts.
            if (pickupTimeoutTimer != null)
            {
                pickupTimeoutTimer.Stop();
            }
            foreach (string chan in mainCon.GetChannels())
            {
                // Captain mode with more than one team needs at least as many volunteers as teams.
                // Until then it only announces how many more are needed, and Command_Captain
                // starts the timer once the count is reached.
                if (currentGame.gametype.captainMode == true && currentGame.teams > 1)
                {
                    int numCapsReady = 0;
                    foreach (Position position in currentGame.positions)
                    {
                        if (position.player == null) continue;
                        if (position.player.isCaptain) numCapsReady++;
                    }
                    if (numCapsReady < currentGame.teams)
                    {
                        SendChannelMessage(FormatBold(FormatColor("The pickup is now ready to start! Please type " + FormatUnderline("!captain") + " if you want to be a team captain. " + FormatUnderline((currentGame.teams - numCapsReady).ToString()) + " more captain[s] needed!", "07")), chan, Priority.Critical);
                    }
                    else
                    {
                        SendChannelMessage(FormatBold(FormatColor("The pickup is now ready to start! Captains: Get ready to pick your teams!", "07")), chan, Priority.BelowMedium);
                        if (chan != mainCon.GetChannels()[0]) continue; // one start timer for all channels
                        // Captains get a 5-second delay before startPickupTimer_Elapsed chooses
                        // them.
                        System.Timers.Timer startPickupTimer = new System.Timers.Timer(5000);
                        startPickupTimer.AutoReset = false;
                        startPickupTimer.Elapsed += new ElapsedEventHandler(startPickupTimer_Elapsed);
                        startPickupTimer.Start();
                    }
                }
                else
                {
                    SendChannelMessage(FormatBold(FormatColor("The pickup is now ready to start! Get ready!", "07")), chan, Priority.BelowMedium);
                    if (chan != mainCon.GetChannels()[0]) continue; // one start timer for all channels
                    // Without captains there is a 26.5-second delay before teams are assigned
                    // automatically.
                    System.Timers.Timer startPickupTimer = new System.Timers.Timer(26500);
                    startPickupTimer.AutoReset = false;
                    startPickupTimer.Elapsed += new ElapsedEventHandler(startPickupTimer_Elapsed);
                    startPickupTimer.Start();
                }
            }
            foreach (Position position in currentGame.positions)
            {
                // Each slot holder is privately told the pickup is starting.
                if (position.player != null) SendPrivateMessage("The pickup is starting! Pay attention to the pickup channel!", position.player.nick, Priority.Low);
            }
            // Set last; from here on, Command_Join and Command_Remove refuse.
            pickupStarted = true;
        }
        /// <summary>
        /// Runs on a timer thread after StartPickup's delay. Without captain mode (or with one
        /// team), it assigns teams automatically per position and finishes. Otherwise it chooses
        /// captains, voices them, moderates the channels and starts the picking rounds.
        /// </summary>
        private static void startPickupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!(currentGame.gametype.captainMode == true && currentGame.teams > 1))
            {
                foreach (PositionStruct posStruct in currentGame.gametype.positionArray)
                {
                    // toPick is the per-team count minus this position's open slots split across
                    // teams. For example, numberOf 2 with 2 teams and 2 open slots gives 2 - 1 = 1
                    // per team. Each team then takes that many unassigned players of this
                    // position, in slot order.
                    int toPick = posStruct.numberOf;
                    int numLeftOver = 0;
                    foreach (Position pos in currentGame.positions)
                    {
                        if (pos.positionName == posStruct.position && pos.player == null)
                        {
                            numLeftOver++;
                        }
                    }
                    numLeftOver = numLeftOver / currentGame.teams;
                    toPick -= numLeftOver;
                    for (int t = 0; t < currentGame.gametype.teamNumber; t++)
                    {
                        for (int thisPick = 0; thisPick < toPick; thisPick++)
                        {
                            foreach (Position pos in currentGame.positions)
                            {
                                if (pos.player == null) continue;
                                if (pos.positionName == posStruct.position && pos.player.teamID == 0)
                                {
                                    // Team numbers start at 1; 0 means unassigned.
                                    pos.player.teamID = t + 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                FinishPickup();
            }
            else
            {
                // Volunteers come first. If there are fewer than the team count, the first
                // non-volunteer slot holders fill the shortfall.
                List<Player> spareCaptains = new List<Player>();
                captainsList = new List<Player>();
                foreach (Position pos in currentGame.positions)
                {
                    if (pos.player == null) continue;
                    if (pos.player.isCaptain) spareCaptains.Add(pos.player);
                }
                int scount = spareCaptains.Count;
                // Ends only when at least currentGame.teams players hold slots; each pass adds one
                // new candidate.
                while (scount < currentGame.teams)
                {
                    foreach (Position pos in currentGame.positions)
                    {
                        if (pos.player == null) continue;
                        if (spareCaptains.Contains(pos.player)) continue;
                        spareCaptains.Add(pos.player);
                        scount++;
                        break;
                    }
                }
                // Chooses as many distinct captains as there are teams, at random, redrawing until
                // an unused candidate comes up. Candidates not chosen stay as normal players.
                Random rnumGen = new Random(DateTime.Now.Millisecond);
                for (int t = 0; t < currentGame.teams; t++)
                {
                    while (true)
                    {
                        Player playerToAdd = spareCaptains.ElementAt(rnumGen.Next(0, spareCaptains.Count));
                        if (!captainsList.Contains(playerToAdd))
                        {
                            captainsList.Add(playerToAdd);
                            playerToAdd.isCaptain = true;
                            break;
                        }
                    }
                }
                string captainsString = " ";
                int r = 1;
                foreach (Player player in captainsList)
                {
                    captainsString += player.ToString() + " ";
                    // The order in captainsList sets team numbers: the first captain is team 1,
                    // and so on. Each captain is voiced in every channel they are in.
                    player.teamID = r++;
                    // give them some voice status
                    foreach (string channel in mainCon.GetChannels())
                    {
                        if (mainCon.IsJoined(channel, player.nick)) mainCon.RfcMode(channel, "+v " + player.nick, Priority.Critical);
                    }
                }
                foreach (string channel in mainCon.GetChannels())
                {
                    // +m moderates each channel so that only voiced users (the captains) and
                    // operators can speak during picks. FinishPickup removes it.
                    mainCon.RfcMode(channel, "+m", Priority.Critical);
                }
                foreach (string channel in mainCon.GetChannels())
                {
                    SendChannelMessage("Captains are:" + captainsString, channel, Priority.Critical);
                }
                waitingForPick = true;
                captainIndexToPick = 0;
                // With changeCaptainIn at 1, the first NextCaptainPick gives captain 1 a single
                // pick; every later turn gets two.
                changeCaptainIn = 1;
                NextCaptainPick();
            }
        }
        /// <summary>
        /// Moves the turn forward, then either finishes the pickup or prompts the current captain.
        /// The turn logic works like this: changeCaptainIn goes from 1 to 0 for the first captain's
        /// one pick, then to -1, which passes the turn and resets it to 1. So the order is A, B, B,
        /// A, A...
        /// </summary>
        private static void NextCaptainPick()
        {
            changeCaptainIn--;
            if (changeCaptainIn < 0)
            {
                captainIndexToPick++;
                if (!(captainIndexToPick < captainsList.Count)) captainIndexToPick = 0;
                changeCaptainIn = 1;
            }
            string teams = "";
            Player openPlayerFound = null;
            bool ambiguousOpenPick = false;
            // Builds the roster text for team 0 (OPEN) and the current captain's team, while
            // counting unpicked players.
            for (int team = 0; !(team > currentGame.gametype.teamNumber); team++)
            {
                // Only team 0 and the current captain's team are listed.
                if (!(team == captainsList.ElementAt(captainIndexToPick).teamID || team == 0)) continue;
                string thisTeamTitle = FormatBold("TEAM " + team);
                if (team == 0) thisTeamTitle = FormatBold("OPEN");
                else if (team == 1 && currentGame.gametype.teamNumber == 1) thisTeamTitle = FormatBold("PLAYERS");
                teams += thisTeamTitle + ": ";
                foreach (Position position in currentGame.positions)
                {
                    if (position.player == null) continue;
                    // Each entry is the nick followed by the first letter of its position, e.g.
                    // "bob (A)".
                    if (position.player.teamID == team) teams += position.player.ToString() + " (" + position.positionName.Substring(0, 1) + ") ";
                    if (team == 0 && position.player.teamID == team)
                    {
                        if (openPlayerFound == null) openPlayerFound = position.player;
                        else ambiguousOpenPick = true;
                    }
                }
                if (team == 0)
                {
                    // No ambiguity means zero or one unpicked player left. A single one is handed
                    // to this captain, and either way the pickup finishes.
                    if (!ambiguousOpenPick)
                    {
                        if (openPlayerFound != null) openPlayerFound.teamID = captainsList.ElementAt(captainIndexToPick).teamID;
                        FinishPickup();
                        return;
                    }
                    else
                    {
                        bool userIsInChannel = false;
                        foreach (string channel in mainCon.GetChannels())
                        {
                            if (mainCon.IsJoined(channel, captainsList.ElementAt(captainIndexToPick).nick))
                            {
                                // On a captain's first turn (alreadyPicked false), the prompt goes
                                // to the channel where the captain is.
                                if (!captainsList.ElementAt(captainIndexToPick).alreadyPicked) SendChannelMessage(captainsList.ElementAt(captainIndexToPick).nick + ": Use " + FormatUnderline("!pick <player>") + " to pick an " + FormatUnderline(FormatColor("OPEN", "06")) + " player. You have " + FormatBold((changeCaptainIn + 1).ToString()) + " pick[s] remaining.", channel, Priority.Critical);
                                userIsInChannel = true;
                                break;
                            }
                        }
                        if (!userIsInChannel)
                        {
                            // If the captain is in no joined channel, operators are asked in the
                            // first channel to use !forcepick.
                            SendChannelMessage("Channel opeators: " + captainsList.ElementAt(captainIndexToPick).nick + " is a captain, and is meant to pick now, but has quit IRC or parted all pickup channels. Please use !forcepick.", mainCon.GetChannels()[0], Priority.Critical);
                        }
                        // The OPEN list is wrapped in formatting and separated from the captain's
                        // team list.
                        teams = FormatColor(FormatUnderline(teams.TrimEnd(' ')), "06") + " || ";
                    }
                }
            }
            // On a captain's first turn, the roster is broadcast and alreadyPicked is set. On
            // later turns, only one line addressed to the captain is sent.
            if (!captainsList.ElementAt(captainIndexToPick).alreadyPicked)
            {
                foreach (string channel in mainCon.GetChannels())
                {
                    SendChannelMessage(teams, channel, Priority.AboveMedium);
                }
                captainsList.ElementAt(captainIndexToPick).alreadyPicked = true;
            }
            else
            {
                foreach (string channel in mainCon.GetChannels())
                {
                    if (mainCon.IsJoined(channel, captainsList.ElementAt(captainIndexToPick).nick))
                    {
                        SendChannelMessage(captainsList.ElementAt(captainIndexToPick).nick + ": You have " + FormatBold((changeCaptainIn + 1).ToString()) + " !pick[s]: " + teams, channel, Priority.Critical);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Announces the start, privately sends each assigned player their position, team, server
        /// address and password, lists teams in every channel, removes captain voice and +m, and
        /// posts the pickupnote. The pickup is then cleared, immediately or after minimumwait.
        /// </summary>
        private static void FinishPickup()
        {
            // This text is what !last and a game-less !need report.
            settings["main"]["lastpu"] = "a " + currentGame.gametype.ToString() + " with " + currentGame.FilledSlots() + " players on " + DateTime.Now.ToLocalTime().ToString() + ". The server used was: " + currentGame.server.ToString() + ".";
            parser.SaveFile("settings.ini", settings);
            // A longer send delay for the burst of team lines and private messages.
            mainCon.SendDelay = 1650;
            foreach (string channel in mainCon.GetChannels())
            {
                SendChannelMessage(FormatBold("Now starting: " + FormatColor(currentGame.gametype.ToString() + " on " + currentGame.map, "06")), channel, Priority.AboveMedium);
            }
            // Teams are numbered 1 to teamNumber; a single team is titled PLAYERS.
            for (int team = 1; !(team > currentGame.gametype.teamNumber); team++)
            {
                string thisTeamTitle = FormatBold("TEAM " + team);
                if (team == 1 && currentGame.gametype.teamNumber == 1) thisTeamTitle = FormatBold("PLAYERS");
                string teamPlayers = thisTeamTitle + ": ";
                foreach (Position position in currentGame.positions)
                {
                    if (position.player == null) continue;
                    if (position.player.teamID == team)
                    {
                        teamPlayers += position.player.ToString() + " ";
                        // Players with teamID 0 match no team here, so they get no start message.
                        SendPrivateMessage(position.player.ToString() + ": The pickup has started. Your position: " + FormatBold(position.positionName) + ", team '" + thisTeamTitle + "'. Server: " + currentGame.server.address + " (pass: " + (currentGame.server.pass == null || currentGame.server.pass == "" ? "None" : FormatBold(currentGame.server.pass)) + ").", position.player.nick, Priority.Low);
                    }
                }
                foreach (string channel in mainCon.GetChannels())
                {
                    SendChannelMessage(teamPlayers, channel, Priority.AboveMedium);
                }
            }
            // Removes the voice given to captains in startPickupTimer_Elapsed.
            foreach (Player player in captainsList)
            {
                foreach (string channel in mainCon.GetChannels())
                {
                    if (mainCon.IsJoined(channel, player.nick)) mainCon.RfcMode(channel, "-v " + player.nick, Priority.High);
                }
            }
            foreach (string channel in mainCon.GetChannels())
            {
                SendChannelMessage(FormatColor(FormatBold(FormatUnderline(settings["main"]["pickupnote"])), "07"), channel, Priority.AboveMedium);
                mainCon.RfcMode(channel, "-m", Priority.High);
            }
            waitingForPick = false;
            UpdateCurrentPickup();
            UpdatePlayersList();
            // The pickup is cleared last, as the lines above still read it.
            if (!(ConvertToSeconds(settings["main"]["minimumwait"]) > 0))
            {
                ClearPickup();
            }
            else
            {
                // With minimumwait positive, the game stays as currentGame until this timer clears
                // it. During that time, !need points at this game's server.
                clearPickupTimer = new System.Timers.Timer(ConvertToSeconds(settings["main"]["minimumwait"]) * 1000);
                clearPickupTimer.AutoReset = false;
                clearPickupTimer.Elapsed += new ElapsedEventHandler(clearPickupTimer_Elapsed);
                clearPickupTimer.Start();
            }
        }
        private static void clearPickupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearPickup();
        }
        /// <summary>
        /// Resets the bot for the next pickup: game, vote timer reference, clear timer reference,
        /// each player's team, captain flag and vote, and the started and picking flags.
        /// mapvoteTimer is only set to null, so a running vote's handler still fires and returns
        /// early because currentGame is null.
        /// </summary>
        private static void ClearPickup()
        {
            mainCon.SendDelay = 1200;
            foreach (string channel in mainCon.GetChannels())
            {
                SendChannelMessage("A new pickup may now be started with " + FormatUnderline("!new") + ".", channel, Priority.AboveMedium);
            }
            // The setter refreshes the form.
            currentGame = null;
            mapvoteTimer = null;
            clearPickupTimer = null;
            foreach (Player player in playersList)
            {
                player.teamID = 0;
                player.isCaptain = false;
                player.mapVote = null;
            }
            UpdateCurrentPickup();
            UpdatePlayersList();
            pickupStarted = false;
            waitingForPick = false;
        }

        #region Various public functions
        /// <summary>
        /// Set only through SetNowConnected. It drives the Connect/Disconnect button and the
        /// disconnect path in Connect.
        /// </summary>
        public static bool isConnected
        {
            get;
            private set;
        }
        /// <summary>
        /// Rebuilt from the gametypes INI data by UpdateGametypesList.
        /// </summary>
        public static List<Gametype> gametypesList
        {
            get;
            private set;
        }
        public static List<Server> serversList
        {
            get;
            private set;
        }
        /// <summary>
        /// Player objects known to the bot. It is filled from channel user lists, WHO replies and
        /// speakers, and cleared on disconnect.
        /// </summary>
        public static List<Player> playersList
        {
            get;
            private set;
        }
        /// <summary>
        /// Every assignment refreshes the form through UpdateCurrentPickup, which uses
        /// mainForm.Invoke.
        /// </summary>
        public static Game currentGame
        {
            get
            {
                return internalGame;
            }
            set
            {
                internalGame = value;
                UpdateCurrentPickup();
            }
        }
        /// <summary>
        /// Null until ConnectToServer creates it. UpdatePlayersList checks for null, but most
        /// senders assume it exists.
        /// </summary>
        public static IrcClient mainCon
        {
            get;
            private set;
        }
        /// <summary>
        /// The bot's own nick, loaded in UpdateSettingsPage. Many commands treat a sender equal to
        /// it as the bot acting internally, with full rights.
        /// </summary>
        public static string nick
        {
            get;
            private set;
        }
        /// <summary>
        /// server and port are split from the "host:port" server setting in UpdateSettingsPage.
        /// </summary>
        public static string server
        {
            get;
            private set;
        }
        public static string port
        {
            get;
            private set;
        }
        /// <summary>
        /// The target nick for the auth message that mainCon_OnJoin sends on the first join;
        /// qauthpass is its text.
        /// </summary>
        public static string qauth
        {
            get;
            private set;
        }
        public static string qauthpass
        {
            get;
            private set;
        }
        public static string nspass
        {
            get;
            private set;
        }
        /// <summary>
        /// Comma-separated channel list, joined on connect. Its last entry marks sync completion in
        /// mainCon_OnChannelActiveSynced.
        /// </summary>
        public static string chans
        {
            get;
            private set;
        }
        /// <summary>
        /// Removes a gametype from the gametypes list.
        /// </summary>
        /// <param name="gt">The gametype to remove.</param>
        public static void RemoveGametype(Gametype gt)
        {
            // UpdateGametypesList then rebuilds the list from the gametypes INI data, so the
            // gametype stays gone only if its section was also removed from that data.
            gametypesList.Remove(gt);
            UpdateGametypesList();
            return;
        }
        public static void RemoveServer(Server srv)
        {
            // Same as RemoveGametype: UpdateServersList rebuilds from the servers INI data.
            serversList.Remove(srv);
            UpdateServersList();
            return;
        }
        #endregion
        #region User interface communication
        /// <summary>
        /// Refreshes every part of the form. UpdateSettingsPage also loads the connection settings
        /// into the static properties.
        /// </summary>
        public static void UpdateMainForm()
        {
            UpdatePlayersList();
            UpdateCurrentPickup();
            UpdateSettingsPage();
            UpdateGametypesList();
            UpdateServersList();
            UpdateBansList();
        }
        public static void UpdatePlayersList()
        {
            // Does nothing before the first connect.
            if (mainCon == null) return;
            List<string> nicksInGame = new List<string>();
            foreach (Player player in playersList)
            {
                nicksInGame.Add(player.nick);
                // A null hostmask is set to empty and a WHO request is sent. mainCon_OnWho fills
                // in the real host later, and the empty string stops the WHO from being repeated.
                if (player.hostmask == null)
                {
                    player.hostmask = "";
                    mainCon.RfcWho(player.nick);
                }
            }
            // Adds every user in the joined channels who is not yet known, using the client's
            // channel user tracking.
            foreach (string channel in mainCon.GetChannels())
            {
                foreach (string name in mainCon.GetChannel(channel).Users.Keys)
                {
                    ChannelUser user = (ChannelUser)mainCon.GetChannel(channel).Users[name];
                    if (nicksInGame.Contains(user.Nick)) continue;
                    playersList.Add(new Player(user.Nick, user.Host));
                    nicksInGame.Add(user.Nick);
                }
            }
            // Drops players who are in none of the joined channels. The slots may still hold their
            // Player objects.
            List<Player> playersToGo = new List<Player>();
            foreach (Player player in playersList)
            {
                bool playerFound = false;
                foreach (string channel in mainCon.GetChannels())
                {
                    if (mainCon.IsJoined(channel, player.nick))
                    {
                        playerFound = true;
                        break;
                    }
                }
                if (!playerFound) playersToGo.Add(player);
            }
            foreach (Player player in playersToGo)
            {
                if (playersList.Contains(player)) playersList.Remove(player);
            }
            // Runs on the form's thread. It skips the bot's own nick, and when a game exists it
            // splits players into in-game and not-in-game lists.
            mainForm.Invoke(new MethodInvoker(() =>
            {
                mainForm.currentPickupCurrentPlayersListBox.Items.Clear();
                mainForm.currentPickupNotCurrentPlayersListBox.Items.Clear();
                if (currentGame != null)
                {
                    foreach (Player player in playersList)
                    {
                        if (player.nick == nick) continue;
                        if (currentGame.IsPlayerInGame(player))
                        {
                            mainForm.currentPickupCurrentPlayersListBox.Items.Add(player);
                        }
                        else mainForm.currentPickupNotCurrentPlayersListBox.Items.Add(player);
                    }
                }
                else
                {
                    foreach (Player player in playersList)
                    {
                        if (player.nick == nick) continue;
                        mainForm.currentPickupNotCurrentPlayersListBox.Items.Add(player);
                    }
                }
            }));
            // Game.positions and Position.player setters call this method, so every slot change
            // rescans the channels and rebuilds these lists.
            UpdateCurrentPickup();
        }
        public static void UpdateCurrentPickup()
        {
            // Rebuilds the gametype choices, and, when a game exists, the force-add position
            // dropdown from the current gametype.
            mainForm.Invoke(new MethodInvoker(() => 
            {
                mainForm.currentPickupGametypesComboBox.Items.Clear();
                foreach (Gametype type in gametypesList)
                {
                    mainForm.currentPickupGametypesComboBox.Items.Add(type);
                }
                // cycle through positions
                if (currentGame != null)
                {
                    mainForm.currentPickupForceAddNotCurrentPositionDropDown.Items.Clear();
                    foreach (PositionStruct strut in currentGame.gametype.positionArray)
                    {
                        mainForm.currentPickupForceAddNotCurrentPositionDropDown.Items.Add(strut);
                    }
                }
            }));
            UpdateCurrentPickupExceptGametypesBox();
        }
        /// <summary>
        /// Updates the pickup label and owner choices. It fills maps and compatible servers only
        /// when a gametype is selected in the combo box.
        /// </summary>
        public static void UpdateCurrentPickupExceptGametypesBox()
        {
            mainForm.Invoke(new MethodInvoker(() =>
            {
                if (currentGame != null) mainForm.currentPickupcurrentPickupLabel.Text = "(" + currentGame.FilledSlots() + "/" + currentGame.TotalSlots() + ") " + currentGame.gametype.ToString() + " on " + currentGame.map;
                else mainForm.currentPickupcurrentPickupLabel.Text = "(No pickup currently)";
                if (mainForm.currentPickupGametypesComboBox.SelectedItem != null)
                {
                    mainForm.currentPickupMapsComboBox.Items.Clear();
                    Gametype thisGametype = (Gametype)mainForm.currentPickupGametypesComboBox.SelectedItem;
                    // The maplist is split on commas, one entry per map, with an empty entry added
                    // after them.
                    string[] maps = thisGametype.mapList.Split(',');
                    foreach (string str in maps)
                    {
                        mainForm.currentPickupMapsComboBox.Items.Add(str);
                    }
                    mainForm.currentPickupMapsComboBox.Items.Add("");
                    mainForm.currentPickupServersComboBox.Items.Clear();
                    foreach (Server server in serversList)
                    {
                        // Same compatibility rule as Command_New: the server's gametypesArray must
                        // hold the gametype's string.
                        if (server.gametypesArray.Contains(thisGametype.ToString())) mainForm.currentPickupServersComboBox.Items.Add(server);
                    }
                }
                mainForm.currentPickupOwnersComboBox.Items.Clear();
                foreach (Player player in playersList)
                {
                    if (player.nick == nick) continue;
                    mainForm.currentPickupOwnersComboBox.Items.Add(player);
                }
            }));
        }
        public static void UpdateSettingsPage()
        {
            if (isConnected)
            {
                // Button text and enabled state follow isConnected.
                mainForm.botSettingsConnectButton.Invoke(new MethodInvoker(() =>
                {
                    mainForm.botSettingsConnectButton.Text = "Disconnect";
                }));
                mainForm.botSettingsConnectionChangeButton.Invoke(new MethodInvoker(() =>
                {
                    mainForm.botSettingsConnectionChangeButton.Enabled = false;
                }));
            }
            else
            {
                mainForm.botSettingsConnectButton.Invoke(new MethodInvoker(() =>
                {
                    mainForm.botSettingsConnectButton.Text = "Connect";
                }));
                mainForm.botSettingsConnectionChangeButton.Invoke(new MethodInvoker(() =>
                {
                    mainForm.botSettingsConnectionChangeButton.Enabled = true;
                }));
            }
            // Loads nick, server, port, qauth and chans from settings into the static properties
            // used by ConnectToServer.
            nick = settings["main"]["nick"];
            // An empty nick shows an error, writes the default nick, saves, and re-runs this
            // method to reload from the corrected settings.
            if (nick == null || nick == "")
            {
                ThrowError("Empty IRC Nick", "There was no nickname given. It has been reset to the default.");
                settings["main"]["nick"] = "BattleBot";
                parser.SaveFile("settings.ini", settings);
                UpdateSettingsPage();
            }
            try
            {
                // The setting is "host:port". Without a colon, Split(':')[1] throws
                // IndexOutOfRangeException, which resets the address to the default, saves, and
                // re-runs this method.
                server = settings["main"]["server"].Split(':')[0];
                port = settings["main"]["server"].Split(':')[1];
            }
            catch (IndexOutOfRangeException)
            {
                ThrowError("Malformed Server Address", "The server address was malformed. It has been reset to the default.");
                settings["main"]["server"] = "irc.server.com:6667";
                parser.SaveFile("settings.ini", settings);
                UpdateSettingsPage();
            }
            qauth = settings["main"]["qauth"];
            qauthpass = settings["main"]["qauthpass"];
            chans = settings["main"]["chans"];
            // The label reports a settings error when server, port or nick is empty.
            if (server == null || server == "" || port == null || port == "" || nick == null || nick == "") mainForm.botSettingsConnectionLabel.Text = "Error in settings!";
            else mainForm.botSettingsConnectionLabel.Text = nick + " on " + server + ", " + chans.Split(',').Length + " channel[s]";
            mainForm.botSettingsPickupTimeoutEditBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsPickupTimeoutEditBox.Text = settings["main"]["pickuptimeout"];
            }));
            mainForm.botSettingsMinimumWaitEditBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsMinimumWaitEditBox.Text = settings["main"]["minimumwait"];
            }));
            mainForm.botSettingsPromoteWaitEditBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsPromoteWaitEditBox.Text = settings["main"]["promotewait"];
            }));
            mainForm.botSettingsMapvoteTimeEditBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsMapvoteTimeEditBox.Text = settings["main"]["mapvotetime"];
            }));
            mainForm.botSettingsPickupNoteEditBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsPickupNoteEditBox.Text = settings["main"]["pickupnote"];
            }));
            mainForm.botSettingsAutoReconnectCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsAutoReconnectCheckBox.Checked = bool.Parse(settings["main"]["autoreconnect"]);
            }));
            mainForm.botSettingsNonOpsMakePickupCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsNonOpsMakePickupCheckBox.Checked = bool.Parse(settings["main"]["nonopsmakepickup"]);
            }));
            mainForm.botSettingsNoticePlayersCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsNoticePlayersCheckBox.Checked = bool.Parse(settings["main"]["noticeplayers"]);
            }));
            mainForm.botSettingsMessageOnJoinCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsMessageOnJoinCheckBox.Checked = bool.Parse(settings["main"]["messageonjoin"]);
            }));
            mainForm.botSettingsAllowIPCommandCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsAllowIPCommandCheckBox.Checked = bool.Parse(settings["main"]["allowipcommand"]);
            }));
            mainForm.botSettingsEnableFloodControlCheckBox.Invoke(new MethodInvoker(() =>
            {
                // The flood-control checkbox shows the usetopics key, the same key
                // ProcessIRCCommand reads to enable flood checks.
                mainForm.botSettingsEnableFloodControlCheckBox.Checked = bool.Parse(settings["main"]["usetopics"]);
            }));
            mainForm.botSettingsForceMapsCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsForceMapsCheckBox.Checked = bool.Parse(settings["main"]["forcemaps"]);
            }));
            mainForm.botSettingsBanBansCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsBanBansCheckBox.Checked = bool.Parse(settings["main"]["banbans"]);
            }));
            mainForm.botSettingsAllowAddServersCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsAllowAddServersCheckBox.Checked = bool.Parse(settings["main"]["allowaddservers"]);
            }));
            mainForm.botSettingsMultipleMapvotesCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsMultipleMapvotesCheckBox.Checked = bool.Parse(settings["main"]["multiplemapvotes"]);
            }));
            mainForm.botSettingsAllowMapvotesCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsAllowMapvotesCheckBox.Checked = bool.Parse(settings["main"]["allowmapvotes"]);
            }));
            mainForm.botSettingsOwnersModeCheckBox.Invoke(new MethodInvoker(() =>
            {
                mainForm.botSettingsOwnersModeCheckBox.Checked = bool.Parse(settings["main"]["ownersmode"]);
            }));
            mainForm.botSettingsAutoReconnectCheckBox.Invoke(new MethodInvoker(() =>
            {
                if (mainCon != null) mainCon.AutoReconnect = mainForm.botSettingsAutoReconnectCheckBox.Checked;
            }));
            // Also applies the autoreconnect setting to a live connection.
            if (mainCon != null)
            {
                mainCon.AutoReconnect = bool.Parse(settings["main"]["autoreconnect"]);
            }
            UpdateCurrentPickup();
        }
        public static void UpdateGametypesList()
        {
            // Rebuilt from scratch each time from the gametypes IniData.
            gametypesList.Clear();
            foreach (SectionData section in gametypes.Sections)
            {
                List<PositionStruct> thisTypesPositions = new List<PositionStruct>();
                // positions is a flat comma list of name,count pairs. For example,
                // "Attacker,2,Defender,1" gives Attacker x2 and Defender x1.
                string[] posString = gametypes[section.SectionName]["positions"].Split(',');
                for (int p = 0; p < posString.Length; p += 2)
                {
                    thisTypesPositions.Add(new PositionStruct(posString[p], int.Parse(posString[p + 1])));
                }
                try
                {
                    // A bad captains or teams value throws FormatException. The gametype is
                    // skipped with an error box, and loading continues with the next section.
                    gametypesList.Add(new Gametype(section.SectionName, gametypes[section.SectionName]["maplist"], thisTypesPositions, bool.Parse(gametypes[section.SectionName]["captains"]), int.Parse(gametypes[section.SectionName]["teams"])));
                }
                catch (System.FormatException)
                {
                    ThrowError("Invalid Gametype Error", "The gametype '" + section.SectionName + "' has invalid parameters. Please either fix this or delete it.");
                }
            }
            mainForm.gametypesList.Invoke(new MethodInvoker(() =>
            {
                mainForm.gametypesList.Items.Clear();
                foreach (Gametype type in gametypesList)
                {
                    mainForm.gametypesList.Items.Add(type);
                }
            }));
            UpdateCurrentPickup();
        }
        public static void UpdateServersList()
        {
            // Rebuilt from scratch each time from the servers IniData, one server per section.
            serversList.Clear();
            foreach (SectionData section in servers.Sections)
            {
                try
                {
                    // A bad adminapproved value skips that server with an error box.
                    serversList.Add(new Server(section.SectionName, servers[section.SectionName]["address"], servers[section.SectionName]["pass"], bool.Parse(servers[section.SectionName]["adminapproved"]), servers[section.SectionName]["gametypes"]));
                }
                catch (System.FormatException)
                {
                    ThrowError("Invalid Server Error", "The server '" + section.SectionName + "' has invalid parameters. Please either fix this or delete it.");
                }
            }
            mainForm.serversList.Invoke(new MethodInvoker(() =>
            {
                mainForm.serversList.Items.Clear();
                foreach (Server server in serversList)
                {
                    mainForm.serversList.Items.Add(server);
                }
            }));
            UpdateCurrentPickup();
        }
        public static void UpdateBansList()
        {
            // Each ban is shown as its key plus "permanent" for 0, "EXPIRED" once past, or
            // otherwise the expiry time.
            mainForm.Invoke(new MethodInvoker(() =>
            {
                mainForm.bansList.Items.Clear();
                foreach (KeyData key in settings["bans"])
                {
                    string expiryDate = "exp. " + new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(int.Parse(key.Value)).ToString();
                    if (int.Parse(key.Value) == 0) expiryDate = "permanent";
                    else if (new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(int.Parse(key.Value)) < DateTime.UtcNow) expiryDate = "EXPIRED";
                    mainForm.bansList.Items.Add(key.KeyName + " -- " + expiryDate);
                }
            }));
            UpdateCurrentPickup();
        }
        /// <summary>
        /// Edits the connection settings in the settings.ini file. (Username, server address+port, channel list, QAuth account and password if required, nickserv identify password if required.)
        /// </summary>
        /// <param name="nickEdit">The nickname the bot should have</param>
        /// <param name="serverWithPortEdit">The address of the IRC server to connect to (with a port)</param>
        /// <param name="qauthEdit">The QAuth account name, or no string if not required</param>
        /// <param name="qauthpassEdit">The password for the QAuth account, or an empty string if no password is required</param>
        /// <param name="chansEdit">The channel list, comma seperated without any spaces</param>
        public static void EditConnectionSettings(string nickEdit, string serverWithPortEdit, string qauthEdit, string qauthpassEdit, string chansEdit)
        {
            // Saved to settings.ini, then UpdateSettingsPage reloads the static values; they are
            // used on the next Connect.
            settings["main"]["nick"] = nickEdit;
            settings["main"]["server"] = serverWithPortEdit;
            settings["main"]["qauth"] = qauthEdit;
            settings["main"]["qauthpass"] = qauthpassEdit;
            settings["main"]["chans"] = chansEdit;
            parser.SaveFile("settings.ini", settings);
            UpdateSettingsPage();
        }
        public static void DestroyConThread()
        {
            // Aborts the connection thread if one was started.
            if (conThread != null) conThread.Abort();
        }
        /// <summary>
        /// Converts a string in format "2w5d4h3m1s" to an int number of seconds.
        /// </summary>
        /// <param name="timeString">The string containing the valid time.</param>
        /// <returns>An integer number of seconds.</returns>
        public static int ConvertToSeconds(string timeString)
        {
            // Puts a space after each unit letter, splits on spaces, and adds up each piece by its
            // unit. For example, "1h30m" becomes "1h 30m ", giving 3600 + 1800 = 5400. A bare
            // number without a unit adds nothing, and a non-numeric piece throws FormatException.
            int totalSeconds = 0;
            timeString = timeString.Replace("s", "s ");
            timeString = timeString.Replace("d", "d ");
            timeString = timeString.Replace("h", "h ");
            timeString = timeString.Replace("m", "m ");
            timeString = timeString.Replace("w", "w ");
            foreach (string component in timeString.Split(' '))
            {
                // Units are tested in the order w, d, h, m, s; the empty trailing piece matches
                // none and is skipped.
                if (component.Contains('w'))
                {
                    totalSeconds += int.Parse(component.TrimEnd('w')) * 604800;
                    continue;
                }
                else if (component.Contains('d'))
                {
                    totalSeconds += int.Parse(component.TrimEnd('d')) * 86400;
                    continue;
                }
                else if (component.Contains('h'))
                {
                    totalSeconds += int.Parse(component.TrimEnd('h')) * 3600;
                    continue;
                }
                else if (component.Contains('m'))
                {
                    totalSeconds += int.Parse(component.TrimEnd('m')) * 60;
                    continue;
                }
                else if (component.Contains('s'))
                {
                    totalSeconds += int.Parse(component.TrimEnd('s'));
                    continue;
                }
            }
            return totalSeconds;
        }
        /// <summary>
        /// Formats a string to appear as underlined when sent to an IRC client.
        /// </summary>
        /// <param name="str">The string to be formatted.</param>
        /// <returns>The formatted string.</returns>
        public static string FormatUnderline(string str)
        {
            // The same control character both starts and ends underline.
            return FORMAT_UNDERLINE + str + FORMAT_UNDERLINE;
        }
        /// <summary>
        /// Formats a string to appear as bolded when sent to an IRC client.
        /// </summary>
        /// <param name="str">The string to be formatted.</param>
        /// <returns>The formatted string.</returns>
        public static string FormatBold(string str)
        {
            return FORMAT_BOLD + str + FORMAT_BOLD;
        }
        /// <summary>
        /// Formats a string to appear as colored when sent to an IRC client.
        /// </summary>
        /// <param name="str">The string to be formatted.</param>
        /// <param name="colorCode">The two digit color code to apply to the string.</param>
        /// <returns>The formatted string.</returns>
        public static string FormatColor(string str, string colorCode)
        {
            return FORMAT_COLOR + colorCode + str + FORMAT_COLOR;
        }
        #endregion

        #region Connection and command interpretion
        /// <summary>
        /// Method ran on thread IRCThread launch
        /// </summary>
        public static void RunProgram()
        {
            tipsTimer = new System.Timers.Timer(7.2e+6); // timer for 2 hours (7,200,000 ms)
            // AutoReset makes a tip repeat every interval rather than once.
            tipsTimer.AutoReset = true;
            tipsTimer.Elapsed += new ElapsedEventHandler(tipsTimer_Elapsed);
            tipsTimer.Start();
            rnumgen = new Random(DateTime.Now.Millisecond);
            // Initialise main variables
            InitialiseConfigFiles();
            UpdateMainForm();
            WriteToStatusWindow("Welcome to BattleBot " + BATTLEBOT_VERSION_NUMBER + ". All settings loaded. Click 'connect' on the Bot Settings tab to connect to IRC.");
            return;
        }
        /// <summary>
        /// Method to initialise three IniParser class references with data from the settings, servers and gametype config files.
        /// </summary>
        private static void InitialiseConfigFiles()
        {
            // Load the .ini files
            try
            {
                // All three files load from the working directory by relative name.
                settings = parser.LoadFile("settings.ini");
                servers = parser.LoadFile("servers.ini");
                gametypes = parser.LoadFile("gametypes.ini");
            }
            catch (ParsingException e)
            {
                // The three-argument ThrowError shows the box and then rethrows on this background
                // thread, where nothing catches it.
                ThrowError("Configuration File Parsing Error", "One or more configuration files (.ini) been moved or deleted from " + Path.GetDirectoryName(Application.ExecutablePath) + ", or could not be read. Please redownload BattleBot and re-add the default .ini files.", e);
            }
        }
        /// <summary>
        /// Connects or disconnects from the IRC server.
        /// </summary>
        public static void Connect()
        {
            // Toggles: when connected, it sends QUIT, disconnects, aborts the connection thread
            // and updates the UI; otherwise it starts a new connection thread.
            if (isConnected)
            {
                // Disconnect
                SendServerMessage(Rfc2812.Quit("Battlebot " + BATTLEBOT_VERSION_NUMBER + ": The only Windows IRC Pickup Bot! " + BATTLEBOT_HOME_URL), Priority.Critical);
                mainCon.Disconnect();
                conThread.Abort();
                SetNowConnected(false);
                WriteToStatusWindow("Disconnected from server via user request.");
                return;
            }
            // Connect to IRC
            conThread = new Thread(ConnectToServer);
            conThread.Name = "ConnectionThread";
            conThread.Start();
        }
        private static void ConnectToServer()
        {
            // Create the connection object
            mainCon = new IrcClient();
            mainCon.OnReadLine += new ReadLineEventHandler(mainCon_OnReadLine);
            mainCon.OnConnecting += new EventHandler(mainCon_OnConnecting);
            mainCon.OnConnected += new EventHandler(mainCon_OnConnected);
            mainCon.OnConnectionError += new EventHandler(mainCon_OnConnectionError);
            mainCon.OnDisconnected += new EventHandler(mainCon_OnDisconnected);
            mainCon.OnDisconnecting += new EventHandler(mainCon_OnDisconnecting);
            mainCon.OnWriteLine += new WriteLineEventHandler(mainCon_OnWriteLine);
            // Makes the client track channels and their users, which GetChannel, GetChannelUser
            // and IsJoined rely on elsewhere.
            mainCon.ActiveChannelSyncing = true;
            mainCon.OnChannelActiveSynced += new IrcEventHandler(mainCon_OnChannelActiveSynced);
            mainCon.OnChannelMessage += new IrcEventHandler(mainCon_OnChannelMessage);
            mainCon.OnWho += new WhoEventHandler(mainCon_OnWho);
            mainCon.OnJoin += new JoinEventHandler(mainCon_OnJoin);
            mainCon.OnQuit += new QuitEventHandler(mainCon_OnQuit);
            mainCon.OnPart += new PartEventHandler(mainCon_OnPart);
            mainCon.OnKick += new KickEventHandler(mainCon_OnKick);
            mainCon.OnNickChange += new NickChangeEventHandler(mainCon_OnNickChange);
            mainCon.SendDelay = 1200;
            mainCon.AutoReconnect = bool.Parse(settings["main"]["autoreconnect"]);
            // Connect using the connection object
            WriteToStatusWindow("Connecting to '" + server + "'...");
            try
            {
                // A non-numeric port raises FormatException, which the three-argument ThrowError
                // rethrows after its message.
                mainCon.Connect(server, int.Parse(port));
            }
            catch (FormatException e)
            {
                ThrowError("Port Format Error", "The server string is badly formatted, or the port number is missing or invalid. Cannot connect.", e);
                WriteToStatusWindow("Connection failed");
            }
            catch (CouldNotConnectException e)
            {
                ThrowError("Could Not Connect Error", "BattleBot could not connect to the server '" + server + "'. Please check your settings and try again.\n\nDebug: " + e.InnerException.ToString());
                WriteToStatusWindow("Connection failed");
                SetNowConnected(false);
                return;
            }
            // Begin sending all the needed commands for registering an IRC nick
            SendServerMessage(Rfc2812.Nick(nick), Priority.Critical);
            SendServerMessage(Rfc2812.User(nick, 0, "BattleBot v3"), Priority.Critical);
            // now go into a listen loop with the main socket
            try
            {
                // Listen blocks, reading lines and raising the events attached above, until the
                // connection ends. A NullReferenceException from it is reported as the nick being
                // taken.
                mainCon.Listen();
            }
            catch (NullReferenceException)
            {
                ThrowError("Could Not Connect Error", "BattleBot could not connect to the server '" + server + "' because the nick '" + nick + "' is already in use.");
                WriteToStatusWindow("Connection failed");
                SetNowConnected(false);
                return;
            }
        }
        private static void mainCon_OnNickChange(object sender, NickChangeEventArgs e)
        {
            // Renames the Player in place, so slots holding that same object follow the new nick.
            foreach (Player player in playersList)
            {
                if (player.nick == e.OldNickname)
                {
                    player.nick = e.NewNickname;
                    break;
                }
            }
        }
        private static void mainCon_OnKick(object sender, KickEventArgs e)
        {
            // Kick, part and quit all go through CheckPlayerLeft with the departing nick.
            CheckPlayerLeft(e.Whom);
        }
        private static void mainCon_OnPart(object sender, PartEventArgs e)
        {
            CheckPlayerLeft(e.Data.Nick);
        }
        private static void mainCon_OnQuit(object sender, QuitEventArgs e)
        {
            CheckPlayerLeft(e.Data.Nick);
        }
        /// <summary>
        /// Completes the WHO requests sent by UpdatePlayersList: it adds an unknown nick or updates
        /// a known player's hostmask.
        /// </summary>
        private static void mainCon_OnWho(object sender, WhoEventArgs e)
        {
            Player thisPlayer = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Nick)
                {
                    thisPlayer = player;
                    break;
                }
            }
            if (thisPlayer == null) playersList.Add(new Player(e.Nick, e.Host));
            else thisPlayer.hostmask = e.Host;
        }
        private static void mainCon_OnChannelMessage(object sender, IrcEventArgs e)
        {
            // Strip out color and format messages
            string command = Regex.Replace(e.Data.Message, FORMAT_COLOR + "[0-9]{0,2}(,[0-9]{1,2})?", string.Empty);
            command = Regex.Replace(command, "(" + FORMAT_BOLD + "|" + FORMAT_UNDERLINE + "|" + '\u0016' + ")", string.Empty);
            // Check for new players
            Player thisPlayer = null;
            foreach (Player player in playersList)
            {
                if (player.nick == e.Data.Nick)
                {
                    thisPlayer = player;
                    break;
                }
            }
            // Unknown speakers are registered before dispatch, so Command_ methods find a Player
            // for the sender.
            if (thisPlayer == null) playersList.Add(new Player(e.Data.Nick, e.Data.Host));
            if (command.StartsWith("!")) ProcessIRCCommand(command, e);
        }
        /// <summary>
        /// Sync of the last configured channel is taken to mean all configured channels are synced.
        /// Slot holders who are in no channel are then treated as having left.
        /// </summary>
        private static void mainCon_OnChannelActiveSynced(object sender, IrcEventArgs e)
        {
            // The last entry of chans, trimmed, is the channel whose sync starts the check.
            string actualLastChan = chans.Split(',')[chans.Split(',').Length - 1].Trim(' ');
            if (e.Data.Channel == actualLastChan)
            {
                // Last channel thrown up; all others are done too. Now check all players on the map are still in the pickup
                if (isConnected)
                {
                    if (currentGame != null)
                    {
                        foreach (Position pos in currentGame.positions)
                        {
                            if (pos.player == null) continue;
                            bool inChannel = false;
                            foreach (string channel in mainCon.GetChannels())
                            {
                                if (mainCon.IsJoined(channel, pos.player.nick))
                                {
                                    inChannel = true;
                                    break;
                                }
                            }
                            if (!inChannel)
                            {
                                CheckPlayerLeft(pos.player.nick);
                            }
                            else
                            {
                                // For slot holders who are present, any same-nick entry in
                                // playersList is replaced by the Player object held in the slot.
                                // playersList is cleared on disconnect and rebuilt with new
                                // objects, and the reference comparisons used throughout need one
                                // shared object.
                                Player removeMe = null;
                                foreach (Player player in playersList)
                                {
                                    if (player.nick == pos.player.nick) removeMe = player;
                                }
                                if (removeMe != null)
                                {
                                    playersList.Remove(removeMe);
                                    playersList.Add(pos.player);
                                }
                            }
                        }
                    }
                }
            }
            UpdatePlayersList();
        }
        private static void mainCon_OnJoin(object sender, JoinEventArgs e)
        {
            // On the bot's own join it logs the channel and, on the first join of this connection,
            // sends qauthpass as a private message to the qauth target.
            if (e.Who == nick)
            {
                WriteToStatusWindow("Joined channel: " + e.Channel);
                if (!authed)
                {
                    if (qauth != null && qauthpass != null) mainCon.RfcPrivmsg(qauth, qauthpass, Priority.Critical);
                    authed = true;
                }
            }
            else if (bool.Parse(settings["main"]["messageonjoin"]))
            {
                // With messageonjoin on, other users joining are told privately about a running
                // pickup.
                if (currentGame != null) SendPrivateMessage(e.Data.Nick + ": A pickup is currently running in this channel: " + currentGame.gametype.ToString() + " on " + currentGame.map + ". Type " + FormatUnderline("!join") + " in " + e.Data.Channel + " to join in!", e.Data.Nick, Priority.Low);
            }
            UpdatePlayersList();
        }
        private static void mainCon_OnWriteLine(object sender, WriteLineEventArgs e)
        {
            // Outgoing lines with fewer than three words are echoed only when raw display is on.
            if (e.Line.Split(' ').Length < 3)
            {
                WriteToStatusWindow("\t-> " + e.Line, true); // prerequisites are not met to shorten this
            }
            else
            {
                // prereqs are met, see if you can shorten it
                if (e.Line.StartsWith("PRIVMSG Q") || e.Line.StartsWith("PRIVMSG Nickserv"))
                {
                    return; // bot does not need to see this
                }
                // lastMessage holds everything after the first three words of the previous
                // outgoing line. When the same text is sent again, as with a broadcast to several
                // channels, the repeat is echoed only as a raw line.
                if (lastMessage == e.Line.Replace(e.Line.Split(' ')[0] + " " + e.Line.Split(' ')[1] + " " + e.Line.Split(' ')[2], ""))
                {
                    WriteToStatusWindow("\t-> " + e.Line, true); // still, messages in both channels broadcast
                }
                else if (e.Line.Split(' ')[2] == ":" + nick + ":")
                {
                    WriteToStatusWindow("\t-> " + e.Line.Replace(e.Line.Split(' ')[0] + " " + e.Line.Split(' ')[1] + " " + e.Line.Split(' ')[2], "").TrimStart(' '), false);
                }
                else if (e.Line.Split(' ')[0] == "NOTICE")
                {
                    // For NOTICE and PRIVMSG, the command word (and for PRIVMSG the target) is
                    // removed, along with leading spaces and colons, before echoing.
                    WriteToStatusWindow("\t-> " + e.Line.Replace(e.Line.Split(' ')[0], "").TrimStart(' ', ':'), false);
                }
                else if (e.Line.Split(' ')[0] == "PRIVMSG")
                {
                    WriteToStatusWindow("\t-> " + e.Line.Replace(e.Line.Split(' ')[0] + " " + e.Line.Split(' ')[1], "").TrimStart(' ', ':'), false);
                }
                else WriteToStatusWindow("\t-> " + e.Line, true);
                lastMessage = e.Line.Replace(e.Line.Split(' ')[0] + " " + e.Line.Split(' ')[1] + " " + e.Line.Split(' ')[2], "");
            }
        }
        /// <summary>
        /// Belongs to the status-window echo above; it is separate from each Player's lastMessage.
        /// </summary>
        private static string lastMessage = "";
        private static void mainCon_OnDisconnecting(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Clearing playersList means Player objects are created again on reconnect;
        /// mainCon_OnChannelActiveSynced restores the ones held in slots.
        /// </summary>
        private static void mainCon_OnDisconnected(object sender, EventArgs e)
        {
            SetNowConnected(false);
            playersList.Clear();
            UpdatePlayersList();
        }
        private static void mainCon_OnConnectionError(object sender, EventArgs e)
        {
        }
        private static void mainCon_OnConnected(object sender, EventArgs e)
        {
            // Sends a JOIN for each comma-separated entry of chans, then marks the bot as
            // connected.
            string[] chansToJoin = chans.Split(',');
            foreach (string chan in chansToJoin)
            {
                SendServerMessage(Rfc2812.Join(chan), Priority.AboveMedium);
            }
            SetNowConnected(true);
        }
        private static void mainCon_OnConnecting(object sender, EventArgs e)
        {
        }
        private static void mainCon_OnReadLine(object sender, ReadLineEventArgs e)
        {
            if (e.Line.StartsWith("NOTICE"))
            {
                try
                {
                    // Shows the text between the first and second colon.
                    WriteToStatusWindow(e.Line.Split(':')[1], false); // text from all notices begins with a colon
                }
                catch (IndexOutOfRangeException)
                {
                    WriteToStatusWindow(e.Line, true);
                }
            }
            else WriteToStatusWindow(e.Line, true);
            // Answers PING with the token after it; other lines are checked for an error or a
            // numeric reply.
            if (e.Line.StartsWith("PING")) Pong(e.Line.Split(' ')[1]);
            else if (e.Line.StartsWith("ERROR")) ThrowError("Server Connection Error", e.Line);
            else
            {
                try
                {
                    // Numeric replies have the code as the second word, e.g. ":irc.host 001 bot
                    // :Welcome" gives 1. A non-numeric second word raises FormatException and is
                    // ignored.
                    string stringNum = e.Line.Split(' ')[1];
                    try
                    {
                        int num = int.Parse(stringNum);
                        ParseRFCCode(num, e.Line);
                    }
                    catch (FormatException)
                    {
                        // this is simply not an integer
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // this line will still be processed even if it isn't an Rfc code, but raises an error
                }
            }
        }
        public static void ParseRFCCode(int rfcNum, string wholeMessage)
        {
            // 001 is the welcome reply. 482 means the bot lacks channel operator rights; the
            // channel is the fourth word, e.g. ":host 482 bot #chan :..." gives "#chan".
            switch (rfcNum)
            {
                case 1:
                    WriteToStatusWindow("Connected to server!");
                    break;
                case 482:
                    SendChannelMessage(FormatColor("[[I need to be op'd!]]", "06"), wholeMessage.Split(' ')[3], Priority.Medium);
                    break;
            }
        }
        public static void SetNowConnected(bool nowIsConnected)
        {
            isConnected = nowIsConnected;
            // Resetting authed makes the next channel join send the auth message again.
            authed = false;
            UpdateSettingsPage();
        }
        public static void Pong(string pingNumber)
        {
            // Sent at Critical priority so the reply is not delayed behind queued chat.
            SendServerMessage("PONG " + pingNumber, Priority.Critical);
        }
        #endregion

        #region User interface methods
        public static void WriteToStatusWindow(string text)
        {
            WriteToStatusWindow(text, false);
        }
        public static void WriteToStatusWindow(string text, bool onlyIfShowingRaws)
        {
            // Raw lines are shown only while the showRaws box is checked; empty text is skipped.
            if (onlyIfShowingRaws && mainForm.showRaws.CheckState != CheckState.Checked) return;
            if (text == null || text == "") return;
            mainForm.statusWindow.Invoke(new MethodInvoker(delegate { mainForm.statusWindow.AppendText(text + "\n"); }));
        }
        /// <summary>
        /// Sends a message to a channel, automatically splitting it if too long
        /// </summary>
        /// <param name="message">Text to send</param>
        /// <param name="channel">Channel to send to</param>
        public static void SendChannelMessage(string message, string channel, Priority pri)
        {
            // Splits the message into 400-character pieces, each sent as its own PRIVMSG. For
            // example, 950 characters go out as 400, 400 and 150. An empty message sends nothing.
            for (int i = 0; i < message.Length; i += 400)
            {
                // subtract the difference since the number of messages will not align to 400 long
                SendServerMessage(Rfc2812.Privmsg(channel, message.Substring(i, (400 > (message.Length - i)) ? (message.Length - i) : 400)), pri);
            }
        }
        /// <summary>
        /// Sends a message to a user, automatically splitting it if too long
        /// </summary>
        /// <param name="message">Text to send</param>
        /// <param name="user">User to send to</param>
        public static void SendPrivateMessage(string message, string user, Priority pri)
        {
            for (int i = 0; i < message.Length; i += 400)
            {
                // subtract the difference since the number of messages will not align to 400 long
                if (bool.Parse(settings["main"]["noticeplayers"])) SendServerMessage(Rfc2812.Notice(user, message.Substring(i, (400 > (message.Length - i)) ? (message.Length - i) : 400)), pri);
                else SendServerMessage(Rfc2812.Privmsg(user, message.Substring(i, (400 > (message.Length - i)) ? (message.Length - i) : 400)), pri);
            }
        }
        public static void SendNotice(string message, string destination, Priority pri)
        {
            // Same 400-character splitting as SendChannelMessage, always as NOTICE.
            for (int i = 0; i < message.Length; i += 400)
            {
                // subtract the difference since the number of messages will not align to 400 long
                SendServerMessage(Rfc2812.Notice(destination, message.Substring(i, (400 > (message.Length - i)) ? (message.Length - i) : 400)), pri);
            }
        }
        /// <summary>
        /// Sends a message directly to the server
        /// </summary>
        /// <param name="message">Text to send</param>
        public static void SendServerMessage(string message, Priority priority)
        {
            // Queues the raw line at the given priority. mainCon must already exist, i.e.
            // ConnectToServer has run.
            mainCon.WriteLine(message, priority);
            return;
        }
        public static void ThrowError(string text, string description, Exception e)
        {
            // Shows a modal box on the calling thread, then rethrows the given exception to the
            // caller.
            MessageBox.Show("Error: " + text + "\n\n" + description, "BattleBot v3 Error");
            throw e;
        }
        public static void ThrowError(string text, string description)
        {
            // Only shows the box and returns, so the caller carries on.
            MessageBox.Show("Error: " + text + "\n\n" + description, "BattleBot v3 Error");
        }
        #endregion
    }
}
