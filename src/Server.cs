namespace BattleBot3
{
	/// <summary>
	/// A server
	/// </summary>
	public class Server
	{
		public string name;
		public string address;
		public string password;
		public bool IsAdminApproved;
		public string gametypes;
		
		/// <summary>
		/// Each server's gametypes field is a comma-separated list of gametype names, in the form
		/// the edit dialog builds it.
		/// </summary>
		public Server(string name, string address, string password, bool IsAdminApproved, string gametypes)
		{
			this.name = name;
			this.address = address;
			this.password = password;
			this.IsAdminApproved = IsAdminApproved;
			this.gametypes = gametypes;
		}
		
		public void ChangeTo(string name, string address, string password, bool IsAdminApproved, string gametypes)
		{
			this.name = name;
			this.address = address;
			this.password = password;
			this.IsAdminApproved = IsAdminApproved;
			this.gametypes = gametypes;
		}
		
		/// <summary>
		/// List controls show a server by its name.
		/// </summary>
		public override string ToString()
		{
			return this.name;
		}
		
	}
}
