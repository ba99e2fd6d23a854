/*
 * Round-trip and repeatability checks on core utilities: the serialization buffers through gzip,
 * MersenneTwister seeding, world-name validation and the settings file. The settings test writes
 * the real settings file, so it keeps whatever was there first and, in its finally block, puts it
 * back or deletes the file.
 */
using System.IO;
using Xunit;

namespace Tests;

public class CoreTests
{
	[Fact]
	public void SerializedValuesReadBackEqualThroughGzipAndTheDeserializationBuffer()
	{
		ZenmevelSerializationBuffer writer = new ZenmevelSerializationBuffer();
		// The reader must read the values back in the same order and with matching types. A null
		// string is written as an empty one, and the comma and newline inside "a,b\nc" must
		// survive the delimiters around them.
		writer.Add(0).AddDelimiterAnd(-123456).AddDelimiterAnd(int.MaxValue)
			.AddDelimiterAnd(-9876543210123L).AddDelimiterAnd(true).AddDelimiterAnd(false)
			.AddDelimiterAnd(2.05f).AddDelimiterAnd(-1.25f).AddDelimiterAnd(0f)
			.AddDelimiterAnd("").AddDelimiterAnd((string)null).AddDelimiterAnd("a,b\nc").AddNewLineDelimiter().Add(7);

		// Chunks and world data travel compressed, as in Game.ServerReceivingData and Chunk.DeserializeFrom.
		string packed = Compressor.CompressStringGZip(writer.ToString(), false);
		ZenmevelDeserializationBuffer reader = ZenmevelDeserializationBuffer.Create(Compressor.DecompressStringGZip(packed, false));

		Assert.Equal(0, reader.ReadInt32());
		Assert.Equal(-123456, reader.ReadInt32());
		Assert.Equal(int.MaxValue, reader.ReadInt32());
		Assert.Equal(-9876543210123L, reader.ReadInt64());
		Assert.True(reader.ReadBool());
		Assert.False(reader.ReadBool());
		// Floats are compared to 3 decimal places, since 2.05 has no exact binary value.
		Assert.Equal(2.05f, reader.ReadFloat(), 3);
		Assert.Equal(-1.25f, reader.ReadFloat(), 3);
		Assert.Equal(0f, reader.ReadFloat(), 3);
		Assert.Equal("", reader.ReadString());
		// This is the null string written earlier, which reads back as empty.
		Assert.Equal("", reader.ReadString());
		Assert.Equal("a,b\nc", reader.ReadString());
		Assert.Equal(7, reader.ReadInt32());
		// Nothing may be left over: every written value, the newline delimiter included, has been
		// consumed.
		Assert.Equal("", reader.DebugOnly_GetRemainingContentsAsSeparateString());
	}

	[Fact]
	public void MersenneTwisterRepeatsItsSequenceForASeed()
	{
		// 5489 is the reference seed of MT19937; its first output is 3499211612, halved by Next().
		Assert.Equal((int)(3499211612u >> 1), new MersenneTwister(5489).Next());

		MersenneTwister first = new MersenneTwister(42);
		MersenneTwister second = new MersenneTwister(7);
		// A generator first made with another seed and then reseeded with 42 must give the same
		// sequence as one made with 42 from the start.
		second.ReinitializeWithSeed(42);
		for (int i = 0; i < 1000; i++)
		{
			int value = first.Next(10, 99);
			// Next(10, 99) stays within 10 to 98, so its upper bound is exclusive.
			Assert.InRange(value, 10, 98);
			Assert.Equal(value, second.Next(10, 99));
		}
	}

	[Fact]
	public void ValidateFilenameRefusesBadWorldNames()
	{
		// A plain name with spaces and digits passes. Empty and blank names fail, as do a
		// parent-folder reference, a path separator, a question mark and a trailing dot.
		Assert.True(Configuration.ValidateFilename("My World 2"));
		Assert.False(Configuration.ValidateFilename(""));
		Assert.False(Configuration.ValidateFilename("   "));
		Assert.False(Configuration.ValidateFilename(".."));
		Assert.False(Configuration.ValidateFilename("Worlds/Other"));
		Assert.False(Configuration.ValidateFilename("What?"));
		Assert.False(Configuration.ValidateFilename("Trailing."));
	}

	[Fact]
	public void GameSettingsSavedAndLoadedAgainKeepTheirValues()
	{
		string path = GameSettings.GetSettingsFilePath();
		string previous = File.Exists(path) ? File.ReadAllText(path) : null;
		try
		{
			GameSettings settings = new GameSettings();
			settings.LastWorldFolder = "Saved World";
			// Colons and slashes in the server name check that the settings file keeps such text
			// whole.
			settings.LastServerName = "http://127.0.0.1:1/a:b";
			settings.IsFullscreen = true;
			settings.WindowWidth = 1280;
			settings.NetworkPort = 41234;
			settings.EnableMouseAiming = true;
			settings.LastRequestedCharacterSelectTimePeriod = TimePeriod.Ancient1st_Medieval;
			settings.OptOutStatuses[(int)OptOutType.AutomaticallyDisplayingStrategicOverview] = true;
			settings.AllTimeStatistics.SecondsPlayed = 321;
			settings.SaveToDisk();

			GameSettings loaded = GameSettings.LoadFromDisk();
			Assert.Equal("Saved World", loaded.LastWorldFolder);
			Assert.Equal("http://127.0.0.1:1/a:b", loaded.LastServerName);
			Assert.True(loaded.IsFullscreen);
			Assert.Equal(1280, loaded.WindowWidth);
			Assert.Equal(41234, loaded.NetworkPort);
			Assert.True(loaded.EnableMouseAiming);
			Assert.Equal(TimePeriod.Ancient1st_Medieval, loaded.LastRequestedCharacterSelectTimePeriod);
			Assert.True(loaded.OptOutStatuses[(int)OptOutType.AutomaticallyDisplayingStrategicOverview]);
			Assert.Equal(321, loaded.AllTimeStatistics.SecondsPlayed);
			// UpdatesURL is never set, so its default must come through the save and load
			// unchanged.
			Assert.Equal(settings.UpdatesURL, loaded.UpdatesURL);
		}
		finally
		{
			if (previous == null)
				File.Delete(path);
			else
				File.WriteAllText(path, previous);
		}
	}
}
