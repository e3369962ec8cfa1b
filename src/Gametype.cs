/*
 * Holds one gametype's name, map list, positions, captain-mode flag and team count, all set only
 * by the constructor. The position list is kept by reference, so later changes to the caller's
 * list show through positionArray.
 */
using System.Collections.Generic;

namespace BattleBot3
{
	public class Gametype
	{
		public string name { get; private set; }
		public string mapList { get; private set; }
		public List<PositionStruct> positionArray { get; private set; }
		public bool captainMode { get; private set; }
		public int teamNumber { get; private set; }
		
		public Gametype(string name, string mapList, List<PositionStruct> positionArray, bool captainMode, int teamNumber)
		{
			this.name = name;
			this.mapList = mapList;
			this.positionArray = positionArray;
			this.captainMode = captainMode;
			this.teamNumber = teamNumber;
		}
		
		/// <summary>
		/// List controls and server gametype lists show a gametype by its name.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
