using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

/// <summary>
/// The player's settings, kept in GameSettings.txt in the per-user folder: one "Name:Value" line for
/// each plain field below (bools as 1/0), then the all-time statistics block. A field missing from
/// the file keeps its default; an unknown line is skipped, so files from other versions still load.
/// </summary>
public class GameSettings
{
	private const string SettingsFileName = "GameSettings.txt";

	#region Saved settings
	public string LicenseKey = "";
	public string UsernameCurrentlyInUse = "";
	public string LastWorldFolder = "";
	public string LastServerName = "";
	public int LastMaxConnectedPlayers = 8;
	public TimePeriod LastRequestedCharacterSelectTimePeriod = TimePeriod.None;
	/// <summary>
	/// -1 no filter, 0 male, 1 female.
	/// </summary>
	public int LastRequestedCharacterSelectGenderOrdinal = -1;

	/// <summary>
	/// The update list is asked of this address (with [B]/[O] and [GAMERELEASEID] filled in); it
	/// points at the update stand-in on this machine.
	/// </summary>
	public string UpdatesURL = "http://127.0.0.1:8088/updates";
	public string UpdateCheckFilenameWithoutExtension = "UpdatesList";
	public bool AutomaticallyCheckForUpdates = true;

	public int NetworkPort = 40100;
	public int MaximumTransmissionUnit = 1400;
	public bool SimulateLatency = false;

	public bool IsFullscreen = false;
	public bool SizeWindow = false;
	public int WindowWidth = 1024;
	public int WindowHeight = 768;
	public int FullscreenWidth = 1920;
	public int FullscreenHeight = 1080;
	public int FullscreenPreferredRefreshRate = 60;
	public bool UseVSync = true;
	public string CurrentTexturePack = "";
	public DesiredCompression DesiredCompression = DesiredCompression.MediumCompressed;

	/// <summary>
	/// Volumes are 0 to 100 (Configuration.ValidVolumes).
	/// </summary>
	public int MusicVolume = 80;
	public int AmbientTrackVolume = 80;
	public int SoundVolume = 80;
	public bool DisableMusic = false;
	public bool DisableSound = false;

	public ControlMode CurrentControlMode = ControlMode.KeyboardMode;
	public bool EnableMouseAiming = false;
	public int DoubleTapMilliseconds = 250;
	public bool ConfirmMoveOrders = true;
	public bool PromptForWorldFolderBackupOnLoad = true;
	public bool AllowSkippingOfTextInterjectionsWithCancelButton = true;
	public bool AlignCameraCloserToVerticalCenterOfPlayer = false;

	public bool ReduceVisualStimulation = false;
	public bool DisableAdditiveBlending = false;
	public bool DisableWeatherPrecipitation1 = false;
	public bool DisableWeatherPrecipitation2 = false;
	public bool DisableWeatherPrecipitation3 = false;
	public bool DisableParallaxBackgrounds = false;

	public bool ShowFPSInChatLog = false;
	public bool ShowImagesLoadingDuringGameplayInChatLog = false;
	public bool EnableChatLogOffMode = false;

	/// <summary>
	/// Minutes a time-limited demo may be played; 0 means no limit.
	/// </summary>
	public int NumberOfMinutesToAllowPlay = 0;

	/// <summary>
	/// Indexed by OptOutType: true once the player asked not to be shown that prompt again.
	/// </summary>
	public bool[] OptOutStatuses = new bool[(int)OptOutType.Length];
	#endregion

	public StatisticSet AllTimeStatistics = new StatisticSet(StatisticsSetType.PerInstallation);

	/// <summary>
	/// Achievements the Steam client reports as done; not saved here.
	/// </summary>
	public readonly Dictionary<AchievementType, bool> CompletedAchievementsSteam = new Dictionary<AchievementType, bool>();

	/// <summary>
	/// Multiple-choice settings reported with the update check; not saved here.
	/// </summary>
	public readonly List<ZenmevelComplexSettingEntry> ZenmevelComplexSettings = new List<ZenmevelComplexSettingEntry>();

	public float EffectiveMusicVolume
	{
		get { return DisableMusic ? 0f : MusicVolume / 100f; }
	}

	public float EffectiveSoundVolume
	{
		get { return DisableSound ? 0f : SoundVolume / 100f; }
	}

	public string GetHumanReadableBindingDescription(KeyBind Bind)
	{
		return GetHumanReadableBindingDescription(Bind, ResponseType.Normal);
	}

	/// <summary>
	/// The bind as the player sees it in instructions, by its localized name, such as [Jump]; a
	/// short response drops the brackets.
	/// </summary>
	public string GetHumanReadableBindingDescription(KeyBind Bind, ResponseType ResponseType)
	{
		KeyBindData data = KeyBindData.GetDataForBind(Bind);
		string name = data == null || string.IsNullOrEmpty(data.Name) ? Bind.ToString() : data.Name;
		return ResponseType == ResponseType.Normal ? "[" + name + "]" : name;
	}

	public static string GetSettingsFilePath()
	{
		return Configuration.GetLocalApplicationDataFolder() + SettingsFileName;
	}

	private static bool GetIsSavedField(FieldInfo Field)
	{
		if (Field.IsStatic || Field.IsInitOnly || Field.IsLiteral)
		{
			return false;
		}
		Type type = Field.FieldType;
		return type == typeof(string) || type == typeof(int) || type == typeof(bool) || type.IsEnum || type == typeof(bool[]);
	}

	public void SaveToDisk()
	{
		StringBuilder sb = new StringBuilder();
		foreach (FieldInfo field in typeof(GameSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (!GetIsSavedField(field))
			{
				continue;
			}
			object value = field.GetValue(this);
			string text;
			if (value is bool)
			{
				text = Configuration.WriteBool((bool)value);
			}
			else if (value is bool[])
			{
				bool[] flags = (bool[])value;
				string[] parts = new string[flags.Length];
				for (int i = 0; i < flags.Length; i++)
				{
					parts[i] = Configuration.WriteBool(flags[i]);
				}
				text = string.Join(",", parts);
			}
			else
			{
				text = value == null ? "" : value.ToString().Replace("\r", "").Replace("\n", "");
			}
			sb.Append(field.Name).Append(':').AppendLine(text);
		}
		if (AllTimeStatistics != null)
		{
			AllTimeStatistics.SerializeToStringBuilder(sb, "AllTimeStatistics");
		}
		File.WriteAllText(GetSettingsFilePath(), sb.ToString());
	}

	/// <summary>
	/// The saved settings, or the defaults when there is no settings file yet.
	/// </summary>
	public static GameSettings LoadFromDisk()
	{
		GameSettings result = new GameSettings();
		string path = GetSettingsFilePath();
		if (!File.Exists(path))
		{
			return result;
		}
		string[] lines = File.ReadAllText(path).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			int colon = lines[i].IndexOf(':');
			if (colon < 0)
			{
				continue;
			}
			string name = lines[i].Substring(0, colon);
			string value = lines[i].Substring(colon + 1);
			if (name == "BeginningOfStatisticSet")
			{
				result.AllTimeStatistics = StatisticSet.ReadFromStringArray(lines, ref i, StatisticsSetType.PerInstallation);
				continue;
			}
			FieldInfo field = typeof(GameSettings).GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (field == null || !GetIsSavedField(field))
			{
				continue;
			}
			try
			{
				field.SetValue(result, ParseValue(field, value, (bool[])(field.FieldType == typeof(bool[]) ? field.GetValue(result) : null)));
			}
			catch (Exception e)
			{
				// A bad value keeps the default; the rest of the file still loads.
				ZenmevelDebugging.ZenmevelDebugLogSingleLine("GameSettings: could not read " + name + " from '" + value + "': " + e.Message, Verbosity.Silent);
			}
		}
		return result;
	}

	private static object ParseValue(FieldInfo Field, string Value, bool[] DefaultFlags)
	{
		Type type = Field.FieldType;
		if (type == typeof(string))
		{
			return Value;
		}
		if (type == typeof(bool))
		{
			return Configuration.ReadBool(Value);
		}
		if (type == typeof(int))
		{
			return Convert.ToInt32(Value.Trim());
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, Value.Trim());
		}
		// bool[]: as many flags as the default has, whatever the file holds.
		string[] parts = Value.Split(',');
		bool[] flags = new bool[DefaultFlags.Length];
		for (int i = 0; i < flags.Length && i < parts.Length; i++)
		{
			flags[i] = Configuration.ReadBool(parts[i]);
		}
		return flags;
	}
}
