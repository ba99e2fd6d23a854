// Stand-in for the Steam client API (Steamworks): no Steam client runs on this machine, so Init fails and the
// game carries on without Steam; the other calls have nothing to do.
namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>False: the Steam client is not running.</summary>
		public static bool Init()
		{
			return false;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
