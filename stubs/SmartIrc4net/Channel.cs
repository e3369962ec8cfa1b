// Stands in for the Meebey.SmartIrc4net IRC client library (a working replacement written for this project).
using System.Collections;

namespace Meebey.SmartIrc4net
{
	/// <summary>
	/// A copy of what the client knows of a joined channel at the time it was asked for.
	/// </summary>
	public class Channel
	{
		internal Channel(Hashtable users, string mode)
		{
			Users = users;
			Mode = mode;
		}

		/// <summary>Nick (string) to ChannelUser, nicks compared without case.</summary>
		public Hashtable Users { get; private set; }

		/// <summary>The channel's modes without their arguments, such as "+ntm"; "" when none are known.</summary>
		public string Mode { get; private set; }
	}

	public class ChannelUser
	{
		internal ChannelUser(string nick, string host, bool isOp)
		{
			Nick = nick;
			Host = host;
			IsOp = isOp;
		}

		public string Nick { get; private set; }

		/// <summary>The host part of nick!user@host; null until a JOIN or WHO reply showed it.</summary>
		public string Host { get; private set; }

		public bool IsOp { get; private set; }
	}

	public class IrcUser
	{
		internal IrcUser(string host)
		{
			Host = host;
		}

		/// <summary>The host part of nick!user@host; null until a JOIN or WHO reply showed it.</summary>
		public string Host { get; private set; }
	}
}
