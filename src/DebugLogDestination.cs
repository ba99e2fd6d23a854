/// <summary>
/// A log that debug lines can be sent to instead of the main log; each is its own file in the
/// per-user folder, named after the value (ChunkGenTimes.txt).
/// </summary>
public enum DebugLogDestination
{
	ChunkGenTimes
}
