/*
 * Builds comma- and newline-delimited text in a growable char array that callers fill through
 * chained Add calls and read with ToString. Integers are written digit by digit into the array,
 * floats get exactly four decimal places, booleans become '1' or '0', and strings are written as
 * their length, a comma, then the characters. Before each write the array grows to double its size
 * or more. One static instance is shared through AcquireTemporaryBuffer and
 * ReleaseTemporaryBuffer, with a flag that allows only one holder at a time.
 */
using System;
using UnityEngine;

public class ZenmevelSerializationBuffer
{
	private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;

	private const int MAX_CHARACTER_LENGTH_OF_64_BIT_INT = 32;

	private static readonly ZenmevelSerializationBuffer temporaryBuffer = new ZenmevelSerializationBuffer();

	private static bool temporaryBufferIsAvailable = true;

	private char[] buffer;

	/// <summary>
	/// Count of characters written so far; characters past it are stale and are ignored by
	/// ToString.
	/// </summary>
	private int indexOfNextCharacter;

	private char[] temporaryInt32ReadingArray = new char[16];

	private char[] temporaryInt64ReadingArray = new char[32];

	public ZenmevelSerializationBuffer()
	{
		buffer = new char[512];
		indexOfNextCharacter = 0;
	}

	public ZenmevelSerializationBuffer AddDelimiter()
	{
		return Add(',');
	}

	public ZenmevelSerializationBuffer AddNewLineDelimiter()
	{
		return Add('\n');
	}

	public ZenmevelSerializationBuffer AddDelimiterAnd(int Item)
	{
		return Add(',').Add(Item);
	}

	public ZenmevelSerializationBuffer AddDelimiterAnd(long Item)
	{
		return Add(',').Add(Item);
	}

	public ZenmevelSerializationBuffer AddDelimiterAnd(bool Item)
	{
		return Add(',').Add(Item);
	}

	public ZenmevelSerializationBuffer AddDelimiterAnd(float Item)
	{
		return Add(',').Add(Item);
	}

	public ZenmevelSerializationBuffer AddDelimiterAnd(char Item)
	{
		return Add(',').Add(Item);
	}

	public ZenmevelSerializationBuffer AddDelimiterAnd(string Item)
	{
		return Add(',').Add(Item);
	}

	public ZenmevelSerializationBuffer Add(int Item)
	{
		// Makes sure there is room for up to 16 characters before writing.
		if (indexOfNextCharacter + 16 >= buffer.Length)
		{
			ResizeForAdditionalLength(16);
		}
		if (Item == 0)
		{
			buffer[indexOfNextCharacter++] = '0';
		}
		else
		{
			if (Item < 0)
			{
				buffer[indexOfNextCharacter++] = '-';
				Item = -Item;
			}
			// Digits come out least significant first and are copied back in reverse: 305 is
			// stored as '5','0','3' and written as "305".
			int digitCount = 0;
			while (Item > 0)
			{
				char c;
				switch (Item % 10)
				{
				default:
					c = '0';
					break;
				case 0:
					c = '0';
					break;
				case 1:
					c = '1';
					break;
				case 2:
					c = '2';
					break;
				case 3:
					c = '3';
					break;
				case 4:
					c = '4';
					break;
				case 5:
					c = '5';
					break;
				case 6:
					c = '6';
					break;
				case 7:
					c = '7';
					break;
				case 8:
					c = '8';
					break;
				case 9:
					c = '9';
					break;
				}
				temporaryInt32ReadingArray[digitCount++] = c;
				Item /= 10;
			}
			for (int i = digitCount - 1; i >= 0; i--)
			{
				buffer[indexOfNextCharacter++] = temporaryInt32ReadingArray[i];
			}
		}
		return this;
	}

	public ZenmevelSerializationBuffer Add(long Item)
	{
		// Same digit method as the int version, with 32 characters reserved.
		if (indexOfNextCharacter + 32 >= buffer.Length)
		{
			ResizeForAdditionalLength(32);
		}
		if (Item == 0L)
		{
			buffer[indexOfNextCharacter++] = '0';
		}
		else
		{
			if (Item < 0)
			{
				buffer[indexOfNextCharacter++] = '-';
				Item = -Item;
			}
			int digitCount = 0;
			while (Item > 0)
			{
				char c;
				switch (Item % 10L)
				{
				default:
					c = '0';
					break;
				case 0L:
					c = '0';
					break;
				case 1L:
					c = '1';
					break;
				case 2L:
					c = '2';
					break;
				case 3L:
					c = '3';
					break;
				case 4L:
					c = '4';
					break;
				case 5L:
					c = '5';
					break;
				case 6L:
					c = '6';
					break;
				case 7L:
					c = '7';
					break;
				case 8L:
					c = '8';
					break;
				case 9L:
					c = '9';
					break;
				}
				temporaryInt64ReadingArray[digitCount++] = c;
				Item /= 10;
			}
			for (int i = digitCount - 1; i >= 0; i--)
			{
				buffer[indexOfNextCharacter++] = temporaryInt64ReadingArray[i];
			}
		}
		return this;
	}

	public ZenmevelSerializationBuffer Add(float Item)
	{
		return Add(Item, 4);
	}

	public ZenmevelSerializationBuffer Add(float Item, int NumberOfPlacesAfterTheDecimal)
	{
		switch (NumberOfPlacesAfterTheDecimal)
		{
		default:
			// Any count other than 4 throws.
			throw new Exception("ZenmevelCharacterBuffer.Add(float,NumberOfPlacesAfterTheDecimal) called with NumberOfPlacesAfterTheDecimal != 4; if you want numbers other than 4 supported, add the support ;)");
		case 4:
		{
			// Written as sign, whole part of the magnitude, '.', then the fraction padded to four
			// digits: 2.05 becomes "2.0500".
			float floor = Mathf.Floor(Mathf.Abs(Item));
			int intPortion = Mathf.RoundToInt(floor);
			int decimalPortion = Mathf.RoundToInt((Mathf.Abs(Item) - floor) * 10000f);
			// Rounding can carry into the whole part: 2.99996 gives 3.0000.
			if (decimalPortion >= 10000)
			{
				intPortion++;
				decimalPortion -= 10000;
			}
			if (Item < 0f)
			{
				Add('-');
			}
			Add(intPortion).Add('.');
			if (decimalPortion < 1000)
			{
				// Leading zeros pad the fraction to four digits: 50 becomes "0050" and 7 becomes
				// "0007".
				Add('0');
			}
			if (decimalPortion < 100)
			{
				Add('0');
			}
			if (decimalPortion < 10)
			{
				Add('0');
			}
			Add(decimalPortion);
			return this;
		}
		}
	}

	public ZenmevelSerializationBuffer Add(char Item)
	{
		if (indexOfNextCharacter + 1 >= buffer.Length)
		{
			ResizeForAdditionalLength(1);
		}
		buffer[indexOfNextCharacter++] = Item;
		return this;
	}

	public ZenmevelSerializationBuffer Add(bool Item)
	{
		return Add(Item ? '1' : '0');
	}

	public ZenmevelSerializationBuffer Add(string Item)
	{
		// Null and empty strings are both written as "0", a length of zero with no comma.
		if (Item == null || Item.Length <= 0)
		{
			return Add('0');
		}
		int length = Item.Length;
		// E.g. "abc" is written as "3,abc".
		Add(length).AddDelimiter();
		return AddRaw(Item);
	}

	public ZenmevelSerializationBuffer AddRaw(string RawString)
	{
		int length = RawString.Length;
		if (indexOfNextCharacter + length >= buffer.Length)
		{
			ResizeForAdditionalLength(length);
		}
		for (int i = 0; i < length; i++)
		{
			buffer[indexOfNextCharacter++] = RawString[i];
		}
		return this;
	}

	private void ResizeForAdditionalLength(int NeedsToAccomodateThisMuchMore)
	{
		// Finds the smallest doubling that fits: size 512, index 500 and 600 more needs 1100, so
		// 1024 is too small and the array grows to 2048.
		int doublings = 1;
		while (indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= buffer.Length << doublings)
		{
			doublings++;
		}
		ResizeTo(buffer.Length << doublings);
	}

	private void ResizeTo(int NewSize)
	{
		// Runs a full collection before allocating when the reported managed memory is above
		// 524288000 bytes.
		if (GC.GetTotalMemory(false) > 524288000)
		{
			GC.Collect();
		}
		char[] resized = new char[NewSize];
		for (int i = 0; i < buffer.Length; i++)
		{
			resized[i] = buffer[i];
		}
		buffer = resized;
	}

	public override string ToString()
	{
		return new string(buffer, 0, indexOfNextCharacter);
	}

	public void Clear()
	{
		// Only resets the write position; old characters stay in the array until overwritten.
		indexOfNextCharacter = 0;
	}

	public bool GetIsEmpty()
	{
		return indexOfNextCharacter == 0;
	}

	public int GetLength()
	{
		return indexOfNextCharacter;
	}

	public string DebugOnly_GetStringAfterLength(int Length)
	{
		int count = indexOfNextCharacter - Length;
		if (count <= 0)
		{
			return "";
		}
		char[] characters = new char[count];
		for (int i = 0; i < count; i++)
		{
			characters[i] = buffer[Length + i];
		}
		return new string(characters);
	}

	public string DebugOnly_GetInternalBuffer()
	{
		// Returns the whole array, including unused and stale characters past the write position.
		return new string(buffer);
	}

	public static ZenmevelSerializationBuffer AcquireTemporaryBuffer()
	{
		if (!temporaryBufferIsAvailable)
		{
			// Releasing before throwing clears the buffer and marks it available again.
			ReleaseTemporaryBuffer();
			throw new Exception("ZenmevelSerializationBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance.");
		}
		temporaryBufferIsAvailable = false;
		return temporaryBuffer;
	}

	public static void ReleaseTemporaryBuffer()
	{
		if (temporaryBufferIsAvailable)
		{
			throw new Exception("ZenmevelSerializationBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!");
		}
		temporaryBufferIsAvailable = true;
		// Cleared on release so the next holder starts with an empty buffer.
		temporaryBuffer.Clear();
	}
}
