// Stands in for the Meebey.SmartIrc4net IRC client library (a working replacement written for this project).
namespace Meebey.SmartIrc4net
{
	/// <summary>
	/// Builds raw IRC command lines (without the line ending).
	/// </summary>
	public static class Rfc2812
	{
		public static string Nick(string nick)
		{
			return "NICK " + nick;
		}

		public static string User(string user, int mode, string realname)
		{
			return "USER " + user + " " + mode + " * :" + realname;
		}

		public static string Join(string channel)
		{
			return "JOIN " + channel;
		}

		public static string Privmsg(string target, string text)
		{
			return "PRIVMSG " + target + " :" + text;
		}

		public static string Notice(string target, string text)
		{
			return "NOTICE " + target + " :" + text;
		}

		public static string Mode(string target, string mode)
		{
			return "MODE " + target + " " + mode;
		}

		public static string Kick(string channel, string nick)
		{
			return "KICK " + channel + " " + nick;
		}

		public static string Topic(string channel, string topic)
		{
			return "TOPIC " + channel + " :" + topic;
		}

		public static string Quit(string message)
		{
			return "QUIT :" + message;
		}
	}
}
