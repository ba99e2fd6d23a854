using System;

/// <summary>
/// Reads back, in order, what a ZenmevelSerializationBuffer wrote: each value is followed by one
/// separator character (',' or '\n'), which a read steps over. Ints and longs are an optional '-'
/// and digits; bools are '1' or '0'; floats are an optional '-', the whole part, '.', and four
/// digits of fraction ("2.0500" is 2.05); strings are "0" when empty, otherwise their length, ',',
/// and the raw text.
/// </summary>
public class ZenmevelDeserializationBuffer
{
	private static readonly ZenmevelDeserializationBuffer temporaryBuffer = new ZenmevelDeserializationBuffer("");

	private static bool temporaryBufferIsAvailable = true;

	private string buffer;

	private int nextDataIndex;

	private ZenmevelDeserializationBuffer(string Input)
	{
		ClearAndSwitchTo(Input);
	}

	public static ZenmevelDeserializationBuffer Create(string Input)
	{
		return new ZenmevelDeserializationBuffer(Input);
	}

	public void ClearAndSwitchTo(string Input)
	{
		buffer = Input ?? "";
		nextDataIndex = 0;
	}

	public int ReadInt32()
	{
		bool wasSuccessful;
		return TryReadInt32(out wasSuccessful, true);
	}

	/// <summary>
	/// On failure the read position is left where it was, so the caller can read the same text as
	/// something else.
	/// </summary>
	public int TryReadInt32(out bool WasSuccessful, bool ThrowExceptionOnFailure)
	{
		long value;
		WasSuccessful = TryReadWholeNumber(out value, ThrowExceptionOnFailure, "ReadInt32");
		return (int)value;
	}

	public long ReadInt64()
	{
		long value;
		TryReadWholeNumber(out value, true, "ReadInt64");
		return value;
	}

	public bool ReadBool()
	{
		int result = ReadInt32();
		switch (result)
		{
		case 0:
			return false;
		case 1:
			return true;
		default:
			throw new FormatException("ReadBool: can only accept 0 or 1, found " + result + " at " + nextDataIndex);
		}
	}

	/// <summary>
	/// Reads the sign, the whole part, '.' and the digits after it as a decimal: "-1.2500" is -1.25.
	/// </summary>
	public float ReadFloat()
	{
		int startIndex = nextDataIndex;
		bool isNegative = nextDataIndex < buffer.Length && buffer[nextDataIndex] == '-';
		long wholePart = Math.Abs(ReadDigits("ReadFloat", true));
		if (nextDataIndex >= buffer.Length || buffer[nextDataIndex] != '.')
		{
			nextDataIndex = startIndex;
			throw new FormatException("ReadFloat: no '.' after the whole part at " + startIndex + ": " + DebugOnly_GetRemainingContentsAsSeparateString());
		}
		nextDataIndex++;
		int fractionStart = nextDataIndex;
		long fraction = ReadDigits("ReadFloat", false);
		double value = wholePart + fraction / Math.Pow(10, nextDataIndex - fractionStart);
		SkipSeparator();
		return (float)(isNegative ? -value : value);
	}

	public string ReadString()
	{
		int length = ReadInt32();
		if (length <= 0)
		{
			return "";
		}
		if (nextDataIndex + length > buffer.Length)
		{
			throw new FormatException("ReadString: length " + length + " runs past the end of the buffer at " + nextDataIndex);
		}
		string result = buffer.Substring(nextDataIndex, length);
		nextDataIndex += length;
		SkipSeparator();
		return result;
	}

	private bool TryReadWholeNumber(out long Value, bool ThrowExceptionOnFailure, string ReaderName)
	{
		int startIndex = nextDataIndex;
		try
		{
			Value = ReadDigits(ReaderName, true);
		}
		catch (FormatException)
		{
			nextDataIndex = startIndex;
			Value = 0;
			if (ThrowExceptionOnFailure)
			{
				throw;
			}
			return false;
		}
		SkipSeparator();
		return true;
	}

	private long ReadDigits(string ReaderName, bool AllowSign)
	{
		if (nextDataIndex >= buffer.Length)
		{
			throw new FormatException(ReaderName + ": nothing left to read at " + nextDataIndex);
		}
		bool isNegative = false;
		if (AllowSign && buffer[nextDataIndex] == '-')
		{
			isNegative = true;
			nextDataIndex++;
		}
		long total = 0;
		bool foundADigit = false;
		while (nextDataIndex < buffer.Length)
		{
			char c = buffer[nextDataIndex];
			if (c < '0' || c > '9')
			{
				break;
			}
			total = total * 10 + (c - '0');
			foundADigit = true;
			nextDataIndex++;
		}
		if (!foundADigit)
		{
			throw new FormatException(ReaderName + ": no number found at " + nextDataIndex + ": " + DebugOnly_GetRemainingContentsAsSeparateString());
		}
		return isNegative ? -total : total;
	}

	/// <summary>
	/// Steps over the one delimiter that follows each value, if any (the last value has none).
	/// </summary>
	private void SkipSeparator()
	{
		if (nextDataIndex < buffer.Length && (buffer[nextDataIndex] == ',' || buffer[nextDataIndex] == '\n'))
		{
			nextDataIndex++;
		}
	}

	public string DebugOnly_GetRemainingContentsAsSeparateString()
	{
		if (nextDataIndex >= buffer.Length)
		{
			return "";
		}
		return buffer.Substring(nextDataIndex);
	}

	public string DebugOnly_GetInternalBuffer()
	{
		return buffer;
	}

	/// <summary>
	/// One shared instance: it must be released before another acquire; a second acquire releases
	/// it and throws.
	/// </summary>
	public static ZenmevelDeserializationBuffer AcquireTemporaryBuffer()
	{
		if (!temporaryBufferIsAvailable)
		{
			ReleaseTemporaryBuffer();
			throw new Exception("ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance.");
		}
		temporaryBufferIsAvailable = false;
		return temporaryBuffer;
	}

	public static void ReleaseTemporaryBuffer()
	{
		if (temporaryBufferIsAvailable)
		{
			throw new Exception("ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!");
		}
		temporaryBufferIsAvailable = true;
		temporaryBuffer.ClearAndSwitchTo("");
	}
}
