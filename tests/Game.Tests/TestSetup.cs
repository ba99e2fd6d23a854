using System.Runtime.CompilerServices;
using Xunit;

// The game keeps its state in singletons (Game.Instance, the GUI manager...), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
	/// <summary>
	/// The game keeps its settings and logs in the per-user folder; tests get a folder of their own, so a
	/// player's settings are not changed by a test run.
	/// </summary>
	[ModuleInitializer]
	internal static void UseAPerUserFolderOfTheTestsOwn()
	{
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "GameTestsUserData"));
	}
}
