/*
 * Holds the state kept for one user, keyed by nick: captain and team assignment, map vote, pick
 * status, and two separate message countdowns, each paired with its own last-message time.
 */
namespace BattleBot3
{
	public class Player
	{
		public string nick { get; set; }
		public string hostmask { get; set; }
		public string mapVote { get; set; }
		public bool isCaptain { get; set; }
		public int teamID { get; set; }
		public long lastMessageTime { get; set; }
		public int messagesUntilKick { get; set; }
		public string lastMessage { get; set; }
		public bool alreadyWarnedAboutRepeating { get; set; }
		public long lastMessageTime2 { get; set; }
		public int messagesUntilKick2 { get; set; }
		public bool alreadyPicked { get; set; }
		
		public Player(string nick)
		{
			this.nick = nick;
			this.isCaptain = false;
			this.teamID = 0;
			this.lastMessageTime = 0;
			this.messagesUntilKick = 4;
			this.lastMessage = "";
			this.lastMessageTime2 = 0;
			this.messagesUntilKick2 = 7;
			this.alreadyWarnedAboutRepeating = false;
			this.alreadyPicked = false;
		}
		
		public Player(string nick, string hostmask) : this(nick)
		{
			this.hostmask = hostmask;
		}
		
		/// <summary>
		/// Returns just the nick, so a Player prints as its nick in lists and string concatenation.
		/// </summary>
		public override string ToString()
		{
			return nick;
		}
	}
	
}
