using System;

/// <summary>
/// Logging for the game: every line goes to the game's log file (DebugLog.txt in the per-user
/// folder), and lines marked Displayed also go to the engine log (Debug.Log).
/// </summary>
public static class ZenmevelDebugging
{
	private const string LogFileName = "DebugLog.txt";

	private const string AssertionFailuresFileName = "AssertionFailures.txt";

	/// <summary>
	/// The log file is started afresh once it passes 2 MB.
	/// </summary>
	private const int MaxLogFileSizeInBytes = 2097152;

	public static void ZenmevelDebugLog(string Message, Verbosity Verbosity)
	{
		WriteLine(LogFileName, Message, Verbosity);
	}

	/// <summary>
	/// An exception caught on the way is logged whole and shown.
	/// </summary>
	public static void ZenmevelDebugLog(Exception E)
	{
		WriteLine(LogFileName, E.ToString(), Verbosity.Displayed);
	}

	/// <summary>
	/// Sends the line to the destination's own log file rather than the main one.
	/// </summary>
	public static void ZenmevelDebugLog(string Message, DebugLogDestination Destination, Verbosity Verbosity)
	{
		WriteLine(Destination.ToString() + ".txt", Message, Verbosity);
	}

	/// <summary>
	/// As ZenmevelDebugLog, with line breaks in Message turned to spaces so the entry stays on one
	/// line.
	/// </summary>
	public static void ZenmevelDebugLogSingleLine(string Message, Verbosity Verbosity)
	{
		ZenmevelDebugLog((Message ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '), Verbosity);
	}

	/// <summary>
	/// Something the code relies on did not hold. It is logged, shown in the engine log and kept in
	/// AssertionFailures.txt; the caller then carries on.
	/// </summary>
	public static void ProcessAssertionFailure(string Message)
	{
		Configuration.WriteToErrorFile(AssertionFailuresFileName, "Assertion failure", Message + Environment.NewLine + Environment.StackTrace);
		ZenmevelDebugLog("Assertion failure: " + Message, Verbosity.Displayed);
	}

	/// <summary>
	/// A note for the developer about data or state that is odd but survivable.
	/// </summary>
	public static void TellTheDeveloper(string Message)
	{
		ZenmevelDebugLog(Message, Verbosity.Displayed);
	}

	private static void WriteLine(string FileName, string Message, Verbosity Verbosity)
	{
		Configuration.WriteToInfoFile(FileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + Message, true, MaxLogFileSizeInBytes);
		if (Verbosity == Verbosity.Displayed)
		{
			UnityEngine.Debug.Log(Message);
		}
	}
}
