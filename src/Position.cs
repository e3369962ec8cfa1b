/*
 * One slot in a game: a fixed position name and number, plus the player filling it, where null
 * means the slot is open. Setting the player refreshes Program's player lists.
 */
namespace BattleBot3
{
	public class Position
	{
		private Player internalPlayer;
		public Player player 
		{
			get
			{
				return internalPlayer;
			}
			set
			{
				internalPlayer = value;
				Program.UpdatePlayersList();
			}
		}
		public string positionName {get; private set;}
		public int positionNumber {get; private set;}
		
		public Position(string positionName, int positionNumber)
		{
			this.positionName = positionName;
			this.positionNumber = positionNumber;
		}
	}
}
