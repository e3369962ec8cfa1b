// Stands in for the Meebey.SmartIrc4net IRC client library (a working replacement written for this project).
using System;

namespace Meebey.SmartIrc4net
{
	public delegate void ReadLineEventHandler(object sender, ReadLineEventArgs e);
	public delegate void WriteLineEventHandler(object sender, WriteLineEventArgs e);
	public delegate void IrcEventHandler(object sender, IrcEventArgs e);
	public delegate void WhoEventHandler(object sender, WhoEventArgs e);
	public delegate void JoinEventHandler(object sender, JoinEventArgs e);
	public delegate void PartEventHandler(object sender, PartEventArgs e);
	public delegate void QuitEventHandler(object sender, QuitEventArgs e);
	public delegate void KickEventHandler(object sender, KickEventArgs e);
	public delegate void NickChangeEventHandler(object sender, NickChangeEventArgs e);

	/// <summary>
	/// One message from the server: who sent it, to which channel, and its text.
	/// </summary>
	public class IrcMessageData
	{
		internal IrcMessageData(string nick, string host, string channel, string message)
		{
			Nick = nick;
			Host = host;
			Channel = channel;
			Message = message;
		}

		/// <summary>The sender's nick (or the server's name).</summary>
		public string Nick { get; private set; }

		/// <summary>The host part of the sender's nick!user@host.</summary>
		public string Host { get; private set; }

		/// <summary>The channel the message is about; null when none.</summary>
		public string Channel { get; private set; }

		/// <summary>The message's text (the PART, QUIT or KICK reason for those).</summary>
		public string Message { get; private set; }
	}

	public class ReadLineEventArgs : EventArgs
	{
		internal ReadLineEventArgs(string line)
		{
			Line = line;
		}

		public string Line { get; private set; }
	}

	public class WriteLineEventArgs : EventArgs
	{
		internal WriteLineEventArgs(string line)
		{
			Line = line;
		}

		public string Line { get; private set; }
	}

	public class IrcEventArgs : EventArgs
	{
		internal IrcEventArgs(IrcMessageData data)
		{
			Data = data;
		}

		public IrcMessageData Data { get; private set; }
	}

	public class WhoEventArgs : EventArgs
	{
		internal WhoEventArgs(string nick, string host)
		{
			Nick = nick;
			Host = host;
		}

		public string Nick { get; private set; }
		public string Host { get; private set; }
	}

	public class JoinEventArgs : IrcEventArgs
	{
		internal JoinEventArgs(IrcMessageData data, string who, string channel) : base(data)
		{
			Who = who;
			Channel = channel;
		}

		/// <summary>The nick that joined.</summary>
		public string Who { get; private set; }
		public string Channel { get; private set; }
	}

	public class PartEventArgs : IrcEventArgs
	{
		internal PartEventArgs(IrcMessageData data) : base(data)
		{
		}
	}

	public class QuitEventArgs : IrcEventArgs
	{
		internal QuitEventArgs(IrcMessageData data) : base(data)
		{
		}
	}

	/// <summary>
	/// Data.Nick is the nick that kicked; Whom is the nick kicked out of Data.Channel.
	/// </summary>
	public class KickEventArgs : IrcEventArgs
	{
		internal KickEventArgs(IrcMessageData data, string whom) : base(data)
		{
			Whom = whom;
		}

		public string Whom { get; private set; }
	}

	public class NickChangeEventArgs : EventArgs
	{
		internal NickChangeEventArgs(string oldNickname, string newNickname)
		{
			OldNickname = oldNickname;
			NewNickname = newNickname;
		}

		public string OldNickname { get; private set; }
		public string NewNickname { get; private set; }
	}

	/// <summary>
	/// Thrown by IrcClient.Connect; InnerException is the socket error.
	/// </summary>
	public class CouldNotConnectException : Exception
	{
		public CouldNotConnectException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
