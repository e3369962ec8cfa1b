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
	
	
	public class IrcEventArgsClone2
	{
		public string Nick { get; private set; }
		public string Channel { get; private set; }
		public IrcEventArgsClone2(string nick, string channel)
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
		public IrcEventArgsClone2 Data { get; private set; }
		public IrcEventArgsClone(string nick, string channel)
		{
			Data = new IrcEventArgsClone2(nick, channel);
		}
	}
}
