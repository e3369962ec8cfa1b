using System.Windows.Forms;
using Meebey.SmartIrc4net;

namespace BattleBot3
{
	/// <summary>
	/// One tally per distinct map name, created on that map's first vote.
	/// </summary>
	public class MapvoteCountStruct
	{
		public string mapName { get; private set; }
		public int votes { get; private set; }

		public MapvoteCountStruct(string mapName)
		{
			this.mapName = mapName;
			// Starts at one because an entry exists only once its first vote has been cast.
			this.votes = 1;
		}
		public void IncVotes() { this.votes++; }
	}

	/// <summary>
	/// One position of a gametype and how many of it each team has.
	/// </summary>
	public class PositionStruct
	{
		public string position { get; private set; }
		public int numberOf { get; set; }

		public PositionStruct(string position, int numberOf)
		{
			this.position = position;
			this.numberOf = numberOf;
		}
		public override string ToString() { return this.position; }
	}

	/// <summary>
	/// A tip, and whether the current settings let it be shown.
	/// </summary>
	public class TipStruct
	{
		public string tip { get; private set; }
		public bool useThis { get; private set; }

		public TipStruct(string tip, bool useThis)
		{
			this.tip = tip;
			this.useThis = useThis;
		}
	}
	
	
	public class IrcMessageDataClone
	{
		public string Nick { get; private set; }
		public string Channel { get; private set; }
		public IrcMessageDataClone(string nick, string channel)
		{
			Nick = nick;
			Channel = channel;
		}
	}
	/// <summary>
	/// Exposes the nick and channel under Data, the same shape the handlers read from an IRC event.
	/// </summary>
	public class IrcEventArgsClone
	{
		public IrcMessageDataClone Data { get; private set; }
		public IrcEventArgsClone(string nick, string channel)
		{
			Data = new IrcMessageDataClone(nick, channel);
		}
	}
}
