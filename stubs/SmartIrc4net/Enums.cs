// Stands in for the Meebey.SmartIrc4net IRC client library (a working replacement written for this project).
namespace Meebey.SmartIrc4net
{
	/// <summary>
	/// How soon a line goes out: Critical at once, the others through the send queue, highest first.
	/// </summary>
	public enum Priority
	{
		Low,
		BelowMedium,
		Medium,
		AboveMedium,
		High,
		Critical
	}

	public enum SendType
	{
		Message
	}
}
