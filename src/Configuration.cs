using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Where the game's files are, the shared random generator, and small helpers for writing logs,
/// error files and settings values. CurrentDirectory is the data/ folder beside the program
/// (language strings, scripts, worlds); GetLocalApplicationDataFolder is the per-user folder for
/// settings, logs and error files.
/// </summary>
public static class Configuration
{
	private static readonly object fileWriteLock = new object();

	private const string GameOptionsFileName = "option_file.txt";

	private const string WorldEventLogFileName = "WorldEventLog.txt";

	/// <summary>
	/// The folder holding the built program, ending in a separator.
	/// </summary>
	public static readonly string CurrentBaseDirectory = AppendSeparator(AppContext.BaseDirectory);

	/// <summary>
	/// The data/ folder next to the built program, ending in a separator.
	/// </summary>
	public static readonly string CurrentDirectory = AppendSeparator(Path.Combine(AppContext.BaseDirectory, "data"));

	/// <summary>
	/// Seeded from the clock, so it differs on every run; for anything that need not repeat.
	/// </summary>
	public static readonly MersenneTwister PermanentRandom = new MersenneTwister(Environment.TickCount);

	/// <summary>
	/// The choices offered by the volume sliders: 0 to 100 in steps of 5.
	/// </summary>
	public static readonly int[] ValidVolumes = new int[] { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90, 95, 100 };

	/// <summary>
	/// Update versions up to this one (0.545, the last without version checks between client and
	/// server) are packaged per CurrentPlatform as .zip; later ones per NewPlatform.
	/// </summary>
	public const int Legacy_User_Version = 545;

	public static readonly string CurrentPlatform = GetPlatformName(false);

	public static readonly string NewPlatform = GetPlatformName(true);

	/// <summary>
	/// Counts the dedicated servers this process has launched; reported with the update check.
	/// </summary>
	public static int ServerNumberOfGamesLaunched = 0;

	/// <summary>
	/// Set from the update server's answer and kept in option_file.txt by WriteOutGameOptions.
	/// </summary>
	public static PremiumMemberStatusType PremiumMemberStatus = PremiumMemberStatusType.Casual;

	private static string localApplicationDataFolder;

	private static string AppendSeparator(string Folder)
	{
		if (Folder.EndsWith(Path.DirectorySeparatorChar.ToString()) || Folder.EndsWith("/"))
		{
			return Folder;
		}
		return Folder + Path.DirectorySeparatorChar;
	}

	private static string GetPlatformName(bool IsNewPackaging)
	{
		string name;
		if (OperatingSystem.IsWindows())
		{
			name = "Win";
		}
		else if (OperatingSystem.IsMacOS())
		{
			name = "Mac";
		}
		else
		{
			name = "Linux";
		}
		return IsNewPackaging ? name + "64" : name;
	}

	/// <summary>
	/// The per-user folder for settings, logs and error files, ending in a separator; created on
	/// first use.
	/// </summary>
	public static string GetLocalApplicationDataFolder()
	{
		if (localApplicationDataFolder == null)
		{
			string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
			if (string.IsNullOrEmpty(root))
			{
				root = AppContext.BaseDirectory;
			}
			string folder = AppendSeparator(Path.Combine(root, "Zenmevel", "Game"));
			Directory.CreateDirectory(folder);
			localApplicationDataFolder = folder;
		}
		return localApplicationDataFolder;
	}

	private static string GetPathInLocalApplicationDataFolder(string FileName)
	{
		// A full path is kept as it is; a bare file name goes in the per-user folder.
		return Path.Combine(GetLocalApplicationDataFolder(), FileName);
	}

	#region Randomizing
	/// <summary>
	/// Shuffles the list in place (Fisher-Yates), so the same generator state gives the same order.
	/// </summary>
	public static void Randomize<T>(List<T> List, MersenneTwister Random)
	{
		for (int i = List.Count - 1; i > 0; i--)
		{
			int j = Random.Next(0, i + 1);
			T temp = List[i];
			List[i] = List[j];
			List[j] = temp;
		}
	}

	/// <summary>
	/// Repeats the whole list until it holds at least 20 entries, so each original entry stays
	/// equally likely while a random pick has plenty to choose from. An empty list stays empty.
	/// </summary>
	public static void ExpandListToMinimumGoodSizeForRandomChoice<T>(List<T> List)
	{
		int originalCount = List.Count;
		if (originalCount <= 0)
		{
			return;
		}
		while (List.Count < 20)
		{
			for (int i = 0; i < originalCount; i++)
			{
				List.Add(List[i]);
			}
		}
	}
	#endregion

	#region Values in text
	public static string WriteBool(bool Value)
	{
		return Value ? "1" : "0";
	}

	/// <summary>
	/// Reads what WriteBool wrote ("1" or "0"); "true" in any case is also true.
	/// </summary>
	public static bool ReadBool(string Value)
	{
		if (Value == null)
		{
			return false;
		}
		Value = Value.Trim();
		return Value == "1" || string.Equals(Value, "true", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// A world name must be usable as a folder name on every platform: not blank, not "." or "..",
	/// no path separators or other characters that Windows or this system refuse, and not ending
	/// in a space or a dot.
	/// </summary>
	public static bool ValidateFilename(string Filename)
	{
		if (string.IsNullOrWhiteSpace(Filename))
		{
			return false;
		}
		if (Filename == "." || Filename == "..")
		{
			return false;
		}
		if (Filename.EndsWith(" ") || Filename.EndsWith("."))
		{
			return false;
		}
		if (Filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
		{
			return false;
		}
		if (Filename.IndexOfAny(new char[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }) >= 0)
		{
			return false;
		}
		for (int i = 0; i < Filename.Length; i++)
		{
			if (char.IsControl(Filename[i]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Minutes and seconds, such as 4:07.
	/// </summary>
	public static string ToMinutesString(int Seconds)
	{
		return (Seconds / 60) + ":" + (Seconds % 60).ToString("00");
	}

	public static string ToTimeWithSecondsString(DateTime Time)
	{
		return Time.ToString("HH:mm:ss");
	}

	/// <summary>
	/// A short span: seconds with one decimal under a minute (such as 2.5s), otherwise minutes and
	/// seconds (such as 1m 30s).
	/// </summary>
	public static void ToVerySmallTimespanString(ZenmevelCharacterDoubleBuffer Buffer, float Seconds)
	{
		if (Seconds < 60f)
		{
			Buffer.Add(Seconds.ToString("0.#")).Add("s");
			return;
		}
		int wholeSeconds = (int)Math.Round(Seconds);
		Buffer.Add(wholeSeconds / 60).Add("m");
		if (wholeSeconds % 60 != 0)
		{
			Buffer.Add(" ").Add(wholeSeconds % 60).Add("s");
		}
	}

	/// <summary>
	/// Seasons last 30 turns and run Winter (0), Summer (1), Fall (2), Spring (3), the numbering
	/// SkyTypeData uses.
	/// </summary>
	public static int TurnToCurrentSeason(int Turn)
	{
		if (Turn < 0)
		{
			Turn = 0;
		}
		return (Turn / 30) % 4;
	}

	public static NodeDate TurnsToNodeDate(int Turn)
	{
		return NodeDate.Create(Turn);
	}

	/// <summary>
	/// The extra spell caliber, in percent, that each concentration tier gives: 50 per tier.
	/// </summary>
	public static int GetSpellCaliberForTier(int Tier)
	{
		if (Tier <= 0)
		{
			return 0;
		}
		return Tier * 50;
	}
	#endregion

	#region Files
	/// <summary>
	/// Appends Text to the file, creating it and its folder if needed.
	/// </summary>
	public static void AppendTextToFile(string FilePath, string Text)
	{
		AppendTextToFile(FilePath, Text, 0);
	}

	/// <summary>
	/// As above; when MaxFileSizeInBytes is above 0 and the file would grow past it, the file is
	/// started afresh instead.
	/// </summary>
	public static void AppendTextToFile(string FilePath, string Text, int MaxFileSizeInBytes)
	{
		lock (fileWriteLock)
		{
			string folder = Path.GetDirectoryName(FilePath);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			if (MaxFileSizeInBytes > 0 && File.Exists(FilePath) && new FileInfo(FilePath).Length + Encoding.UTF8.GetByteCount(Text) > MaxFileSizeInBytes)
			{
				File.Delete(FilePath);
			}
			File.AppendAllText(FilePath, Text);
		}
	}

	/// <summary>
	/// Writes a dated entry (title, then details) to the named file in the per-user folder.
	/// </summary>
	public static void WriteToErrorFile(string FileName, string Title, string Details)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("-------- ").Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Append(' ').AppendLine(Title);
		sb.AppendLine(Details);
		TryToAppend(GetPathInLocalApplicationDataFolder(FileName), sb.ToString(), 0);
	}

	/// <summary>
	/// As WriteToErrorFile, but the whole entry on one line.
	/// </summary>
	public static void WriteToErrorFileSingleLine(string FileName, string Title, string Details)
	{
		string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + Title + "\t" + (Details ?? "").Replace("\r", " ").Replace("\n", " ");
		TryToAppend(GetPathInLocalApplicationDataFolder(FileName), line + Environment.NewLine, 0);
	}

	/// <summary>
	/// Appends Text (or replaces the file with it when Append is false) in the per-user folder,
	/// starting afresh past MaxFileSizeInBytes when that is above 0.
	/// </summary>
	public static void WriteToInfoFile(string FileName, string Text, bool Append, int MaxFileSizeInBytes)
	{
		string path = GetPathInLocalApplicationDataFolder(FileName);
		if (!Append)
		{
			lock (fileWriteLock)
			{
				File.WriteAllText(path, Text);
			}
			return;
		}
		TryToAppend(path, Text + Environment.NewLine, MaxFileSizeInBytes);
	}

	/// <summary>
	/// A dated line in the per-user world event log.
	/// </summary>
	public static void WriteToWorldEventLog(string Text)
	{
		TryToAppend(GetPathInLocalApplicationDataFolder(WorldEventLogFileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + Text + Environment.NewLine, 0);
	}

	/// <summary>
	/// Error and log writes must never take the game down with them; a failed write is reported to
	/// the engine log only.
	/// </summary>
	private static void TryToAppend(string FilePath, string Text, int MaxFileSizeInBytes)
	{
		try
		{
			AppendTextToFile(FilePath, Text, MaxFileSizeInBytes);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.Log("Could not write to " + FilePath + ": " + e.Message);
		}
	}

	/// <summary>
	/// Copies every file of Source into Destination (created if needed), replacing files of the
	/// same name, and the sub-folders too when CopySubDirectories.
	/// </summary>
	public static void CopyDirectory(string Source, string Destination, bool CopySubDirectories)
	{
		DirectoryInfo source = new DirectoryInfo(Source);
		Directory.CreateDirectory(Destination);
		foreach (FileInfo file in source.GetFiles())
		{
			file.CopyTo(Path.Combine(Destination, file.Name), true);
		}
		if (!CopySubDirectories)
		{
			return;
		}
		foreach (DirectoryInfo subDirectory in source.GetDirectories())
		{
			CopyDirectory(subDirectory.FullName, Path.Combine(Destination, subDirectory.Name), true);
		}
	}

	/// <summary>
	/// Keeps the options held here (the membership status) in option_file.txt in the per-user
	/// folder.
	/// </summary>
	public static void WriteOutGameOptions()
	{
		string path = GetPathInLocalApplicationDataFolder(GameOptionsFileName);
		lock (fileWriteLock)
		{
			File.WriteAllText(path, "PremiumMemberStatus:" + PremiumMemberStatus + Environment.NewLine);
		}
	}
	#endregion
}
