/*
 * Notification repeat intervals, with None at 0 and then Month down to Minute.
 */
namespace Assets.Script.Notifications
{
	public enum RepeatUnit
	{
		None,
		Month,
		Day,
		Hour,
		Minute,
	}
}
