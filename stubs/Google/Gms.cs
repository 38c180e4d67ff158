// Stands in for the Com.Google.Android.Gms Java-binding types (Google Play Games plugin) that src/Google names but does not declare.
namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>
	/// Empty, unlike the plugin's Java-backed classes.
	/// </summary>
	public class GoogleApiClient
	{
	}

	public interface PendingResult<R>
	{
	}

	public class Status
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
