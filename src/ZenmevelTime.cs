using System;

/// <summary>
/// Time-of-day text.
/// </summary>
public static class ZenmevelTime
{
	/// <summary>
	/// The local clock as hours and minutes, such as 09:05.
	/// </summary>
	public static string TimeOfDayTickAsShortClock()
	{
		return DateTime.Now.ToString("HH:mm");
	}
}
