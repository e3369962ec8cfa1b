/*
 * Holds one pickup game: its gametype, optional server, map, owner, team count and a flat list of
 * Position slots built from the gametype. The base constructor expands each position entry of the
 * gametype into numbered slots; the other constructors chain to it and then add a server and/or
 * map. Slot occupancy lives in each Position's player, which FilledSlots, TotalSlots and
 * IsPlayerInGame read. mapvoteAlreadyCalled starts false and only StartMapVote sets it, to true.
 */
using System.Collections.Generic;

namespace BattleBot3
{
	public class Game
	{
		public Gametype gametype;
		public Server server; 
		private string internalMap;
		public string map
		{
			get
			{
				// An unset or empty map reads as the placeholder "??? (TBD)". Program.Command_SMV
				// compares against this exact text, so changing it changes when a repeat mapvote
				// is allowed.
				if(internalMap == null || internalMap == "")
					return "??? (TBD)";
				else
					return internalMap;
			}
			set
			{
				internalMap = value;
			}
		}
		public Player owner; 
		private List<Position> internalPositions;
		public List<Position> positions
		{
			get
			{
				return internalPositions;
			}
			set
			{
				internalPositions = value;
				// Replacing the whole slot list refreshes the form's player lists through
				// Program.UpdatePlayersList.
				Program.UpdatePlayersList();
			}
		}
		public int teams;
		public bool mapvoteAlreadyCalled { get; private set; }
		
		public Game(Gametype gt, Player owner, int teams)
		{
			this.gametype = gt;
			this.owner = owner;
			this.mapvoteAlreadyCalled = false;
			this.teams = teams;
			// Assigned through the property, so UpdatePlayersList runs once here; the Add calls
			// below change the same list without going through the setter.
			this.positions = new List<Position>();
			
			foreach(PositionStruct val in gt.positionArray)
			{
				// Slot count per position is numberOf times gt.teamNumber, numbered from 1. For
				// example, numberOf 2 with 2 teams gives four slots numbered 1 to 4. The teams
				// argument is not used here.
				for(int i = 1; i <= val.numberOf * gt.teamNumber; i++)
				{
					positions.Add(new Position(val.position, i));
				}
			}
		}
		public Game(Gametype gt, Server srv, Player owner, int teams) : this(gt, owner, teams)
		{
			server = srv;
		}
		public Game(Gametype gt, string map, Player owner, int teams) : this(gt, owner, teams)
		{
			this.internalMap = map;
		}
		public Game(Gametype gt, Server srv, string map, Player owner, int teams) : this(gt, owner, teams)
		{
			this.server = srv;
			this.internalMap = map;
		}

		public bool IsPlayerInGame(Player pl)
		{
			foreach(var val in this.positions)
			{
				if(val.player == null)
					continue;
				
				if(val.player == pl)
					return true;
			}
			
			return false;
		}
		
		public int TotalSlots()
		{
			return this.positions.Count;
		}
		
		public int FilledSlots()
		{
			int _ret = 0;
			foreach(var val in this.positions)
			{
				if(val.player != null)
					_ret++;
			}
			
			return _ret;
		}
		
		public void StartMapVote()
		{
			this.mapvoteAlreadyCalled = true;
		}
	}
}
