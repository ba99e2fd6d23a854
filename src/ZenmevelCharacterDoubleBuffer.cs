/// <summary>
/// Text rebuilt every update and read every frame. Values are added to a ZenmevelCharacterBuffer;
/// GetStringAndResetForNextUpdate hands out the text and marks it finished, so the next Add starts
/// afresh while, until then, the same text keeps being returned. A string is only made when the
/// text differs from the one last handed out, so unchanged text makes no garbage.
/// </summary>
public class ZenmevelCharacterDoubleBuffer
{
	private readonly ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();

	private string lastString = "";

	private bool resetIsPending;

	private ZenmevelCharacterBuffer GetBufferForAdding()
	{
		if (resetIsPending)
		{
			buffer.Clear();
			resetIsPending = false;
		}
		return buffer;
	}

	public ZenmevelCharacterDoubleBuffer Add(string Item)
	{
		GetBufferForAdding().Add(Item ?? "");
		return this;
	}

	public ZenmevelCharacterDoubleBuffer Add(int Item)
	{
		GetBufferForAdding().Add(Item);
		return this;
	}

	public ZenmevelCharacterDoubleBuffer Add(char Item)
	{
		GetBufferForAdding().Add(Item);
		return this;
	}

	/// <summary>
	/// Adds Item's characters while the whole text since the last reset is shorter than
	/// MaximumCharacters; true when all of Item fitted. Several calls share the one budget, which is
	/// how text is revealed a letter at a time.
	/// </summary>
	public bool AddUpToNCharacters(string Item, int MaximumCharacters)
	{
		ZenmevelCharacterBuffer target = GetBufferForAdding();
		if (Item == null)
		{
			return true;
		}
		for (int i = 0; i < Item.Length; i++)
		{
			if (target.GetLength() >= MaximumCharacters)
			{
				return false;
			}
			target.Add(Item[i]);
		}
		return true;
	}

	/// <summary>
	/// Empties the text now, so what is added next replaces it.
	/// </summary>
	public void EnsureResetForNextUpdate()
	{
		buffer.Clear();
		resetIsPending = false;
	}

	public void Clear()
	{
		buffer.Clear();
		resetIsPending = false;
	}

	public bool GetIsEmpty()
	{
		return buffer.GetIsEmpty();
	}

	public string GetStringAndResetForNextUpdate()
	{
		if (!GetMatchesLastString())
		{
			lastString = buffer.ToString();
		}
		resetIsPending = true;
		return lastString;
	}

	private bool GetMatchesLastString()
	{
		int length = buffer.GetLength();
		if (length != lastString.Length)
		{
			return false;
		}
		char[] characters = buffer.GetInternalBuffer();
		for (int i = 0; i < length; i++)
		{
			if (characters[i] != lastString[i])
			{
				return false;
			}
		}
		return true;
	}
}
