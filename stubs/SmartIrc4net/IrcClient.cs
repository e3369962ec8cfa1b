// Stands in for the Meebey.SmartIrc4net IRC client library (a working replacement written for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Meebey.SmartIrc4net
{
	/// <summary>
	/// An IRC connection: writes lines (at once or through a timed priority queue), reads and parses
	/// the server's lines in Listen, and keeps track of the channels it is in and their users.
	/// Safe to use from several threads; events are raised without any lock held.
	/// </summary>
	public class IrcClient
	{
		/// <summary>What is known of one joined channel.</summary>
		class ChannelState
		{
			public string Name;
			public Dictionary<string, Member> Users = new Dictionary<string, Member>(StringComparer.OrdinalIgnoreCase);
			public string Modes = "";
			public bool NamesDone, WhoDone, ModeDone, Synced;
		}

		class Member
		{
			public string Nick;
			public bool IsOp;
		}

		// Wait before each attempt to connect again after the server closed the link.
		const int ReconnectWait = 10000;
		// How long Disconnect waits for the server to close the link after the client's side is shut.
		const int CloseWait = 2000;

		// sendLock guards the queues and the link flags; writeLock the socket; stateLock the channels, hosts, own nick.
		readonly object sendLock = new object();
		readonly object writeLock = new object();
		readonly object stateLock = new object();

		readonly Queue<string>[] queues = new Queue<string>[(int)Priority.Critical];
		bool connected;
		// Set by Disconnect or by writing QUIT: no more events from the link, no reconnecting.
		volatile bool quitting;
		bool disconnecting;
		bool listening;
		Thread listenThread;
		int link;
		DateTime nextSend;
		string host;
		int port;

		TcpClient tcp;
		StreamReader reader;
		StreamWriter writer;
		readonly ManualResetEvent readEnded = new ManualResetEvent(true);

		readonly List<ChannelState> channels = new List<ChannelState>();
		readonly Dictionary<string, string> hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> registration = new List<string>();
		bool registered;
		string me;

		public event EventHandler OnConnecting;
		public event EventHandler OnConnected;
		public event EventHandler OnConnectionError;
		public event EventHandler OnDisconnecting;
		public event EventHandler OnDisconnected;
		public event ReadLineEventHandler OnReadLine;
		public event WriteLineEventHandler OnWriteLine;
		public event IrcEventHandler OnChannelMessage;
		public event IrcEventHandler OnChannelActiveSynced;
		public event WhoEventHandler OnWho;
		public event JoinEventHandler OnJoin;
		public event PartEventHandler OnPart;
		public event QuitEventHandler OnQuit;
		public event KickEventHandler OnKick;
		public event NickChangeEventHandler OnNickChange;

		public IrcClient()
		{
			for (int i = 0; i < queues.Length; i++) queues[i] = new Queue<string>();
			SendDelay = 200;
		}

		/// <summary>Milliseconds between two lines of the send queue.</summary>
		public int SendDelay { get; set; }

		/// <summary>When the server closes the link: connect again, register again and rejoin the channels.</summary>
		public bool AutoReconnect { get; set; }

		/// <summary>Ask WHO and MODE for each channel joined and raise OnChannelActiveSynced once they are answered.</summary>
		public bool ActiveChannelSyncing { get; set; }

		#region Connection

		/// <summary>
		/// Opens the link; raises OnConnecting, then OnConnected. Throws CouldNotConnectException.
		/// </summary>
		public void Connect(string host, int port)
		{
			lock (sendLock) quitting = false;
			Open(host, port, false);
		}

		bool Open(string host, int port, bool again)
		{
			OnConnecting?.Invoke(this, EventArgs.Empty);
			TcpClient client;
			try
			{
				client = new TcpClient(host, port);
			}
			catch (Exception e)
			{
				OnConnectionError?.Invoke(this, EventArgs.Empty);
				throw new CouldNotConnectException("Could not connect to " + host + ":" + port + ": " + e.Message, e);
			}
			NetworkStream stream = client.GetStream();
			Encoding encoding = new UTF8Encoding(false);
			lock (stateLock)
			{
				channels.Clear();
				hosts.Clear();
				registration.Clear();
				registered = false;
			}
			int id;
			lock (sendLock)
			{
				if (again && quitting)
				{
					client.Close();
					return false;
				}
				lock (writeLock)
				{
					tcp = client;
					reader = new StreamReader(stream, encoding);
					writer = new StreamWriter(stream, encoding);
				}
				this.host = host;
				this.port = port;
				connected = true;
				disconnecting = false;
				id = ++link;
				nextSend = DateTime.UtcNow.AddMilliseconds(SendDelay);
			}
			Thread sender = new Thread(() => SendLoop(id));
			sender.IsBackground = true;
			sender.Name = "IRC send queue";
			sender.Start();
			OnConnected?.Invoke(this, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Closes the link (after letting the server take the lines already written); raises
		/// OnDisconnecting and OnDisconnected. Listen raises no more events and returns.
		/// </summary>
		public void Disconnect()
		{
			bool wasConnected, waitForListen;
			lock (sendLock)
			{
				quitting = true;
				wasConnected = connected;
				disconnecting = connected;
				waitForListen = listening && listenThread != Thread.CurrentThread;
				Monitor.PulseAll(sendLock);
			}
			if (!wasConnected) return;
			OnDisconnecting?.Invoke(this, EventArgs.Empty);
			lock (writeLock)
			{
				try
				{
					if (tcp != null) tcp.Client.Shutdown(SocketShutdown.Send);
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
			if (waitForListen) readEnded.WaitOne(CloseWait);
			if (CloseLink() != null) OnDisconnected?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Ends the link and forgets its state. Returns the names of the channels it was in,
		/// or null when the link was already closed.
		/// </summary>
		List<string> CloseLink()
		{
			lock (sendLock)
			{
				if (!connected) return null;
				connected = false;
				link++;
				foreach (Queue<string> queue in queues) queue.Clear();
				Monitor.PulseAll(sendLock);
			}
			lock (writeLock)
			{
				try
				{
					tcp.Close();
				}
				catch (Exception)
				{
				}
				tcp = null;
				reader = null;
				writer = null;
			}
			lock (stateLock)
			{
				List<string> names = channels.Select(c => c.Name).ToList();
				channels.Clear();
				hosts.Clear();
				registered = false;
				return names;
			}
		}

		/// <summary>
		/// Reads and handles the server's lines until the link is closed by Disconnect, or closed by
		/// the server while AutoReconnect is off.
		/// </summary>
		public void Listen()
		{
			while (true)
			{
				StreamReader lines;
				lock (sendLock)
				{
					lock (writeLock) lines = reader;
					if (lines == null || quitting) return;
					listening = true;
					listenThread = Thread.CurrentThread;
					readEnded.Reset();
				}
				try
				{
					while (true)
					{
						string line;
						try
						{
							line = lines.ReadLine();
						}
						catch (IOException)
						{
							line = null;
						}
						catch (ObjectDisposedException)
						{
							line = null;
						}
						if (line == null) break;
						// After Disconnect the rest is only drained, so it raises no events.
						if (line.Length == 0 || quitting) continue;
						OnReadLine?.Invoke(this, new ReadLineEventArgs(line));
						Handle(line);
					}
				}
				finally
				{
					lock (sendLock) listening = false;
					readEnded.Set();
				}
				if (quitting)
				{
					// Closing is Disconnect's; after a QUIT without Disconnect, close here after a while.
					lock (sendLock)
					{
						DateTime end = DateTime.UtcNow.AddMilliseconds(CloseWait);
						while (connected && !disconnecting)
						{
							int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
							if (left <= 0) break;
							Monitor.Wait(sendLock, left);
						}
						if (!connected || disconnecting) return;
					}
					if (CloseLink() != null) OnDisconnected?.Invoke(this, EventArgs.Empty);
					return;
				}
				List<string> rejoin = CloseLink();
				if (rejoin == null) return;
				OnConnectionError?.Invoke(this, EventArgs.Empty);
				OnDisconnected?.Invoke(this, EventArgs.Empty);
				if (!AutoReconnect || !Reconnect(rejoin)) return;
			}
		}

		bool Reconnect(List<string> rejoin)
		{
			List<string> lines;
			lock (stateLock) lines = new List<string>(registration);
			while (true)
			{
				lock (sendLock)
				{
					DateTime end = DateTime.UtcNow.AddMilliseconds(ReconnectWait);
					while (true)
					{
						if (quitting || !AutoReconnect) return false;
						int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
						if (left <= 0) break;
						Monitor.Wait(sendLock, left);
					}
				}
				try
				{
					if (!Open(host, port, true)) return false;
					break;
				}
				catch (CouldNotConnectException)
				{
				}
			}
			foreach (string line in lines) Send(line);
			lock (sendLock)
			{
				foreach (string channel in rejoin)
				{
					string join = Rfc2812.Join(channel);
					bool queued = queues.Any(q => q.Any(l => l.Trim().Equals(join, StringComparison.OrdinalIgnoreCase)));
					if (!queued) queues[(int)Priority.High].Enqueue(join);
				}
				Monitor.PulseAll(sendLock);
			}
			return true;
		}

		#endregion

		#region Sending

		/// <summary>
		/// Writes a raw line: at once when Critical, else through the send queue.
		/// </summary>
		public void WriteLine(string line, Priority priority)
		{
			line = line.Replace("\r", "").Replace("\n", "");
			if (priority == Priority.Critical)
			{
				Send(line);
				return;
			}
			lock (sendLock)
			{
				queues[(int)priority].Enqueue(line);
				Monitor.PulseAll(sendLock);
			}
		}

		public void SendMessage(SendType type, string target, string text, Priority priority)
		{
			WriteLine(Rfc2812.Privmsg(target, text), priority);
		}

		public void RfcPrivmsg(string target, string text, Priority priority)
		{
			WriteLine(Rfc2812.Privmsg(target, text), priority);
		}

		public void RfcNotice(string target, string text)
		{
			WriteLine(Rfc2812.Notice(target, text), Priority.Medium);
		}

		public void RfcMode(string target, string mode, Priority priority)
		{
			WriteLine(Rfc2812.Mode(target, mode), priority);
		}

		public void RfcKick(string channel, string nick, string reason)
		{
			WriteLine(Rfc2812.Kick(channel, nick) + " :" + reason, Priority.Medium);
		}

		public void RfcWho(string mask)
		{
			WriteLine("WHO " + mask, Priority.Medium);
		}

		/// <summary>
		/// Sends the queued lines of one link, highest priority first, one each SendDelay.
		/// </summary>
		void SendLoop(int id)
		{
			while (true)
			{
				string line = null;
				lock (sendLock)
				{
					while (line == null)
					{
						if (link != id || !connected) return;
						int wait = Timeout.Infinite;
						if (queues.Any(q => q.Count > 0))
						{
							wait = (int)(nextSend - DateTime.UtcNow).TotalMilliseconds;
							if (wait <= 0)
							{
								line = queues.Reverse().First(q => q.Count > 0).Dequeue();
								nextSend = DateTime.UtcNow.AddMilliseconds(SendDelay);
								continue;
							}
						}
						Monitor.Wait(sendLock, wait);
					}
				}
				Send(line);
			}
		}

		void Send(string line)
		{
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Set before writing, as the server may answer a QUIT by closing at once.
			if (words.Length > 0 && words[0].ToUpperInvariant() == "QUIT") quitting = true;
			lock (writeLock)
			{
				if (writer == null) return;
				try
				{
					writer.Write(line + "\r\n");
					writer.Flush();
				}
				catch (IOException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
			}
			Written(line, words);
			OnWriteLine?.Invoke(this, new WriteLineEventArgs(line));
		}

		/// <summary>
		/// Before registration, keeps NICK, USER and PASS (to write them again on reconnecting)
		/// and takes the own nick from NICK.
		/// </summary>
		void Written(string line, string[] words)
		{
			if (words.Length < 2) return;
			string command = words[0].ToUpperInvariant();
			if (command != "NICK" && command != "USER" && command != "PASS") return;
			lock (stateLock)
			{
				if (registered) return;
				registration.RemoveAll(l => l.TrimStart().StartsWith(command + " ", StringComparison.OrdinalIgnoreCase));
				registration.Add(line);
				if (command == "NICK") me = words[1].TrimStart(':');
			}
		}

		#endregion

		#region Receiving

		static bool IsChannelName(string name)
		{
			return name.Length > 0 && "#&+!".IndexOf(name[0]) >= 0;
		}

		static string Arg(List<string> args, int index)
		{
			return index < args.Count ? args[index] : "";
		}

		void Handle(string line)
		{
			// [:prefix] COMMAND args... [:trailing]
			string prefix = "";
			string rest = line;
			if (rest.StartsWith(":"))
			{
				int space = rest.IndexOf(' ');
				if (space < 0) return;
				prefix = rest.Substring(1, space - 1);
				rest = rest.Substring(space + 1);
			}
			List<string> args = new List<string>();
			while (rest.Length > 0)
			{
				if (rest[0] == ':' && args.Count > 0)
				{
					args.Add(rest.Substring(1));
					break;
				}
				int space = rest.IndexOf(' ');
				if (space < 0)
				{
					args.Add(rest);
					break;
				}
				if (space > 0) args.Add(rest.Substring(0, space));
				rest = rest.Substring(space + 1);
			}
			if (args.Count == 0) return;
			string command = args[0].ToUpperInvariant();
			args.RemoveAt(0);
			string nick = prefix;
			string host = null;
			int at = nick.IndexOf('@');
			if (at >= 0)
			{
				host = nick.Substring(at + 1);
				nick = nick.Substring(0, at);
			}
			int bang = nick.IndexOf('!');
			if (bang >= 0) nick = nick.Substring(0, bang);

			switch (command)
			{
				case "001":
					lock (stateLock)
					{
						me = Arg(args, 0);
						registered = true;
					}
					break;
				case "PRIVMSG":
					HandlePrivmsg(nick, host, Arg(args, 0), Arg(args, 1));
					break;
				case "JOIN":
					HandleJoin(nick, host, Arg(args, 0));
					break;
				case "PART":
					HandlePart(nick, host, Arg(args, 0), Arg(args, 1));
					break;
				case "KICK":
					HandleKick(nick, host, Arg(args, 0), Arg(args, 1), Arg(args, 2));
					break;
				case "QUIT":
					HandleQuit(nick, host, Arg(args, 0));
					break;
				case "NICK":
					HandleNick(nick, Arg(args, 0));
					break;
				case "MODE":
					HandleMode(args);
					break;
				case "353":
					HandleNames(Arg(args, 2), Arg(args, 3));
					break;
				case "366":
					Progress(Arg(args, 1), c => c.NamesDone = true);
					break;
				case "352":
					HandleWhoReply(Arg(args, 1), Arg(args, 3), Arg(args, 5), Arg(args, 6));
					break;
				case "315":
					Progress(Arg(args, 1), c => c.WhoDone = true);
					break;
				case "324":
					lock (stateLock)
					{
						ChannelState channel = Find(Arg(args, 1));
						if (channel != null) channel.Modes = "";
					}
					HandleMode(args.Skip(1).ToList());
					Progress(Arg(args, 1), c => c.ModeDone = true);
					break;
			}
		}

		void HandlePrivmsg(string nick, string host, string target, string text)
		{
			if (!IsChannelName(target)) return;
			lock (stateLock)
			{
				if (host != null && FindMember(nick) != null) hosts[nick] = host;
			}
			OnChannelMessage?.Invoke(this, new IrcEventArgs(new IrcMessageData(nick, host, target, text)));
		}

		void HandleJoin(string nick, string host, string name)
		{
			bool self;
			lock (stateLock)
			{
				self = IsMe(nick);
				ChannelState channel = Find(name);
				if (channel == null && self)
				{
					channel = new ChannelState { Name = name };
					channels.Add(channel);
				}
				if (channel != null)
				{
					channel.Users[nick] = new Member { Nick = nick };
					if (host != null) hosts[nick] = host;
				}
			}
			if (self && ActiveChannelSyncing)
			{
				WriteLine("MODE " + name, Priority.High);
				WriteLine("WHO " + name, Priority.High);
			}
			OnJoin?.Invoke(this, new JoinEventArgs(new IrcMessageData(nick, host, name, null), nick, name));
		}

		void HandlePart(string nick, string host, string name, string reason)
		{
			lock (stateLock) Leave(name, nick);
			OnPart?.Invoke(this, new PartEventArgs(new IrcMessageData(nick, host, name, reason)));
		}

		void HandleKick(string nick, string host, string name, string whom, string reason)
		{
			lock (stateLock) Leave(name, whom);
			OnKick?.Invoke(this, new KickEventArgs(new IrcMessageData(nick, host, name, reason), whom));
		}

		void HandleQuit(string nick, string host, string reason)
		{
			lock (stateLock)
			{
				foreach (ChannelState channel in channels) channel.Users.Remove(nick);
				hosts.Remove(nick);
			}
			OnQuit?.Invoke(this, new QuitEventArgs(new IrcMessageData(nick, host, null, reason)));
		}

		void HandleNick(string oldNick, string newNick)
		{
			lock (stateLock)
			{
				if (IsMe(oldNick)) me = newNick;
				foreach (ChannelState channel in channels)
				{
					Member member;
					if (!channel.Users.TryGetValue(oldNick, out member)) continue;
					channel.Users.Remove(oldNick);
					channel.Users[newNick] = new Member { Nick = newNick, IsOp = member.IsOp };
				}
				string host;
				if (hosts.TryGetValue(oldNick, out host))
				{
					hosts.Remove(oldNick);
					hosts[newNick] = host;
				}
			}
			OnNickChange?.Invoke(this, new NickChangeEventArgs(oldNick, newNick));
		}

		/// <summary>
		/// Applies "MODE target modes args..." (args[0] is the target) to a joined channel:
		/// its mode letters, and +o/-o to its users.
		/// </summary>
		void HandleMode(List<string> args)
		{
			string modes = Arg(args, 1);
			lock (stateLock)
			{
				ChannelState channel = Find(Arg(args, 0));
				if (channel == null) return;
				bool add = true;
				int next = 2;
				foreach (char mode in modes)
				{
					if (mode == '+' || mode == '-')
					{
						add = mode == '+';
						continue;
					}
					// Modes that take an argument: user prefixes, lists, the key, and the limit when set.
					if ("ohvbeIk".IndexOf(mode) >= 0 || (mode == 'l' && add))
					{
						string arg = Arg(args, next++);
						Member member;
						if (mode == 'o' && channel.Users.TryGetValue(arg, out member)) member.IsOp = add;
						if (mode != 'k' && mode != 'l') continue;
					}
					if (add && channel.Modes.IndexOf(mode) < 0) channel.Modes += mode;
					if (!add) channel.Modes = channel.Modes.Replace(mode.ToString(), "");
				}
			}
		}

		void HandleNames(string name, string names)
		{
			lock (stateLock)
			{
				ChannelState channel = Find(name);
				if (channel == null) return;
				foreach (string entry in names.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string nick = entry.TrimStart('@', '+', '%', '&', '~');
					if (nick.Length == 0) continue;
					string marks = entry.Substring(0, entry.Length - nick.Length);
					channel.Users[nick] = new Member { Nick = nick, IsOp = marks.IndexOf('@') >= 0 };
				}
			}
		}

		/// <summary>352: me channel user host server nick flags :hops realname</summary>
		void HandleWhoReply(string name, string host, string nick, string flags)
		{
			lock (stateLock)
			{
				if (FindMember(nick) != null) hosts[nick] = host;
				ChannelState channel = Find(name);
				Member member;
				if (channel != null && channel.Users.TryGetValue(nick, out member)) member.IsOp = flags.IndexOf('@') >= 0;
			}
			OnWho?.Invoke(this, new WhoEventArgs(nick, host));
		}

		/// <summary>
		/// Marks a step of a channel's sync done, and raises OnChannelActiveSynced once all are.
		/// </summary>
		void Progress(string name, Action<ChannelState> step)
		{
			bool synced = false;
			lock (stateLock)
			{
				ChannelState channel = Find(name);
				if (channel == null) return;
				step(channel);
				if (ActiveChannelSyncing && !channel.Synced && channel.NamesDone && channel.WhoDone && channel.ModeDone)
				{
					channel.Synced = true;
					synced = true;
					name = channel.Name;
				}
			}
			if (synced) OnChannelActiveSynced?.Invoke(this, new IrcEventArgs(new IrcMessageData(null, null, name, null)));
		}

		#endregion

		#region Channel state (callers hold stateLock)

		bool IsMe(string nick)
		{
			return me != null && string.Equals(nick, me, StringComparison.OrdinalIgnoreCase);
		}

		ChannelState Find(string name)
		{
			return channels.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		Member FindMember(string nick)
		{
			foreach (ChannelState channel in channels)
			{
				Member member;
				if (channel.Users.TryGetValue(nick, out member)) return member;
			}
			return null;
		}

		/// <summary>Takes a nick out of a channel, or the channel away when the nick is the client's own.</summary>
		void Leave(string name, string nick)
		{
			ChannelState channel = Find(name);
			if (channel == null) return;
			List<string> gone;
			if (IsMe(nick))
			{
				channels.Remove(channel);
				gone = channel.Users.Keys.ToList();
			}
			else
			{
				channel.Users.Remove(nick);
				gone = new List<string> { nick };
			}
			foreach (string user in gone)
			{
				if (FindMember(user) == null) hosts.Remove(user);
			}
		}

		ChannelUser MakeUser(Member member)
		{
			string host;
			hosts.TryGetValue(member.Nick, out host);
			return new ChannelUser(member.Nick, host, member.IsOp);
		}

		#endregion

		#region Channel state queries

		/// <summary>The channels the client is in, in the order it joined them.</summary>
		public string[] GetChannels()
		{
			lock (stateLock) return channels.Select(c => c.Name).ToArray();
		}

		/// <summary>A copy of a joined channel's users and modes; null when not in it.</summary>
		public Channel GetChannel(string channel)
		{
			lock (stateLock)
			{
				ChannelState state = Find(channel);
				if (state == null) return null;
				Hashtable users = new Hashtable(StringComparer.OrdinalIgnoreCase);
				foreach (Member member in state.Users.Values) users[member.Nick] = MakeUser(member);
				return new Channel(users, state.Modes.Length > 0 ? "+" + state.Modes : "");
			}
		}

		/// <summary>A nick in a joined channel; null when it is not there.</summary>
		public ChannelUser GetChannelUser(string channel, string nick)
		{
			lock (stateLock)
			{
				ChannelState state = Find(channel);
				Member member;
				if (state == null || !state.Users.TryGetValue(nick, out member)) return null;
				return MakeUser(member);
			}
		}

		/// <summary>A nick seen in any joined channel; null when it is in none.</summary>
		public IrcUser GetIrcUser(string nick)
		{
			lock (stateLock)
			{
				Member member = FindMember(nick);
				if (member == null) return null;
				string host;
				hosts.TryGetValue(member.Nick, out host);
				return new IrcUser(host);
			}
		}

		public bool IsJoined(string channel, string nick)
		{
			lock (stateLock)
			{
				ChannelState state = Find(channel);
				return state != null && state.Users.ContainsKey(nick);
			}
		}

		#endregion
	}
}
