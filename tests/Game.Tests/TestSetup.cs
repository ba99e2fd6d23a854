using System.Runtime.CompilerServices;
using Xunit;

// The game keeps its state in singletons (Game.Instance, the GUI manager...), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
	/// <summary>
	/// The game keeps its settings, logs and achievements in the per-user folder; tests get a folder of their
	/// own, emptied at each run's start, so a player's settings are not changed by a test run and an
	/// achievement won in one run is not already complete in the next.
	/// </summary>
	[ModuleInitializer]
	internal static void UseAPerUserFolderOfTheTestsOwn()
	{
		string folder = Path.Combine(Path.GetTempPath(), "GameTestsUserData");
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
	}
}
