namespace BattleBot3
{
	/// <summary>
	/// A server
	/// </summary>
	public class Server
	{
		private string _name;         //  Server Name
		private string _address;      //  Server Address And Port In 127.0.0.1:7777 format
		private string _pass;         //  Server Password
		private bool _adminApproved;
		private string _gametypes;    //  Supported gametypes (BA,TD)
		private string[] _gametypesArray; //  Supported gametypes in array
		public string name { get { return _name; } private set {_name = value;} }
		public string address{ get {return _address;} private set{_address = value;}}
		public string pass{ get {return _pass;} private set{_pass = value;}}
		public bool adminApproved{ get {return _adminApproved;} private set{_adminApproved = value;} }
		public string gametypes { get { return _gametypes; } private set { _gametypes = value; } }
		public string[] gametypesArray { get { return _gametypesArray; } private set { _gametypesArray = value; } }
		
		/// <summary>
		/// Each server's gametypes field is a comma-separated list of gametype names, in the form
		/// the edit dialog builds it.
		/// </summary>
		public Server(string name, string address, string pass, bool adminApproved, string gametypes)
		{
			this.name = name;
			this.address = address;
			this.pass = pass;
			this.adminApproved = adminApproved;
			this.gametypes = gametypes;
			// Entries are split on commas only, with no trimming, so "BA, TD" yields " TD". An
			// empty string gives one empty entry, and null throws.
			gametypesArray = gametypes.Split(',');
		}
		
		public void ChangeTo(string name, string address, string pass, bool adminApproved, string gametypes)
		{
			// A rename to the name of another server is refused, so that server is not overwritten.
			if (this.name != name && Program.servers.Sections.ContainsSection(name))
			{
				Program.ThrowError("Invalid Server Name", "A server named '" + name + "' already exists.");
				return;
			}
			this.address = address;
			this.pass = pass;
			this.adminApproved = adminApproved;
			this.gametypes = gametypes;
			this.gametypesArray = gametypes.Split(',');

			// If a section with the new name already exists (this server's own, as a rename to
			// another's is refused), its keys are overwritten in place.
			bool our = Program.servers.Sections.ContainsSection(name);
			if (!our)
			{
				// A rename drops the old section before the new one is added, so the file never
				// holds both names.
				if (this.name != name)
					Program.servers.Sections.RemoveSection(this.name);

				Program.servers.Sections.AddSection(name);
				Program.servers.Sections[name].AddKey("address");
				Program.servers.Sections[name].AddKey("pass");
				Program.servers.Sections[name].AddKey("adminapproved");
				Program.servers.Sections[name].AddKey("gametypes");
			}
			// The name changes only after the old section has been removed, because the removal
			// reads this.name.
			this.name = name;
			Program.servers[name]["address"] = address;
			Program.servers[name]["pass"] = pass;
			// Stored as bool.ToString(), which gives "True" or "False", so the loader has to parse
			// that form.
			Program.servers[name]["adminapproved"] = adminApproved.ToString();
			Program.servers[name]["gametypes"] = gametypes;
			Program.parser.SaveFile("servers.ini", Program.servers);
			Program.UpdateServersList();
		}
		
		public void Destroy()
		{
			// Removes by the current name. Call this after any rename has been saved.
			Program.servers.Sections.RemoveSection(name);
			Program.parser.SaveFile("servers.ini", Program.servers);
			Program.RemoveServer(this);
		}
		
		/// <summary>
		/// List controls show a server by its name.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
