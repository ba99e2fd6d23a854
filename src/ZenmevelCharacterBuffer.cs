using System;
using UnityEngine;

/// <summary>
/// More efficient mechanism for building a string than using the StringBuilder class, at least for games where you don't mind a small amount of wasted RAM.
/// Allocating memory is a pretty slow part of string building, because it often has to make several allocations as size needs to grow.
/// Therefore, ZenmevelCharacterBuffer simply starts csis with 512 characters, and auto-extends itself by doubling its size each time that fills up.
/// Since it re-uses its memory for each instance, and doesn't rely on a temporary string when all done, but rather can be directly caste or toString'ed, it is more efficient.
/// To ensure that all your allocation logic gets better, the current class statically keeps a copy of ZenmevelCharacterBuffer that represents the number of characters in the largest String
///  ever generated, the next time your code asks for a temporary instance, it will start at that size.  Thus, the more your code uses this class, the more efficient it will
/// become gradually, over time.  As such, you'll want to make sure that you pass instanes of this around instead of spinning up new ones.
/// </summary>
public class ZenmevelCharacterBuffer
{ 
    /// <summary>
    /// Sixteen slots cover the longest 32-bit value: ten digits plus a sign is eleven characters.
    /// </summary>
    private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;
    /// <summary>
    /// Thirty-two slots cover the longest 64-bit value: nineteen digits plus a sign is twenty
    /// characters.
    /// </summary>
    private const int MAX_CHARACTER_LENGTH_OF_64_BIT_INT = 32;
/// <summary>
/// Either use AcquireTemporaryBuffer, or ignore the statics, and just spin up new instances willy nilly
/// </summary>
    private static readonly ZenmevelCharacterBuffer temporaryBuffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Guards the single shared instance; only one caller may hold it between
    /// AcquireTemporaryBuffer and ReleaseTemporaryBuffer.
    /// </summary>
    private static bool temporaryBufferIsAvailable = true;
    private char[] buffer;

    /// <summary>
    /// Count of characters written so far and the next write position; ToString, GetLength and
    /// Prepend all rely on it.
    /// </summary>
    private int indexOfNextCharacter;
    
    //pre-defined arrays here for these local-only functions allows us to not generate garbage as we generate strings
    private char[] temporaryIntReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];
    private char[] temporaryInt64ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_64_BIT_INT];
    
    /// <summary>
    /// Starts at 512 characters; growth always doubles from the current length.
    /// </summary>
    public ZenmevelCharacterBuffer()
    {
        this.buffer = new char[512];
        this.indexOfNextCharacter = 0;
    }

    public ZenmevelCharacterBuffer Add( int Item )
    {
        // Reserves room for the longest possible int before any write, so the digit loop below
        // never needs its own bounds check.
        if (this.indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_32_BIT_INT >= this.buffer.Length)
            this.ResizeForAdditionalLength(MAX_CHARACTER_LENGTH_OF_32_BIT_INT);

        // The digit loop runs only while Item is above zero, so zero would otherwise write no
        // characters at all.
        if (Item == 0)
            this.buffer[this.indexOfNextCharacter++] = '0';//yes, we need this special case, otherwise we'd get a 0 appended to nothing since the integer reading logic lower doesn't work right for 0
        else
        { 
            if (Item < 0 )
            {
                this.buffer[this.indexOfNextCharacter++] = '-';
                // For int.MinValue the negation overflows back to int.MinValue; the loop below
                // then writes no digits and only the minus sign is appended.
                Item = 0-Item;
            }

            int temporaryIntReadingArrayNextIndex = 0;
            // Digits are produced least significant first, for example 305 gives '5', '0', '3',
            // and the reverse copy below restores the order.
            while (Item > 0 )
            {
                char nextChar;
                switch (Item % 10)
                {
                    case 0:
                        nextChar = '0';
                        break;
                    case 1:
                        nextChar = '1';
                        break;
                    case 2:
                        nextChar = '2';
                        break;
                    case 3:
                        nextChar = '3';
                        break;
                    case 4:
                        nextChar = '4';
                        break;
                    case 5:
                        nextChar = '5';
                        break;
                    case 6:
                        nextChar = '6';
                        break;
                    case 7:
                        nextChar = '7';
                        break;
                    case 8:
                        nextChar = '8';
                        break;
                    case 9:
                        nextChar = '9';
                        break;
                    default:
                        nextChar = '0';
                        break;//this can't actually happen
                }
                this.temporaryIntReadingArray[temporaryIntReadingArrayNextIndex++] = nextChar;
                Item = Item / 10;
            }

            // Copies the digits back in reverse, so 305 is written as "305".
            for ( int i = temporaryIntReadingArrayNextIndex - 1; i >= 0; i-- )
                this.buffer[this.indexOfNextCharacter++] = this.temporaryIntReadingArray[i];
        }

        return this;
    }

    public ZenmevelCharacterBuffer Add(Int64 Item)
    {
        // Reserves room for the longest possible Int64 before any write.
        if (this.indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_64_BIT_INT >= this.buffer.Length)
            this.ResizeForAdditionalLength(MAX_CHARACTER_LENGTH_OF_64_BIT_INT);

        if (Item == 0)
            this.buffer[this.indexOfNextCharacter++] = '0';//yes, we need this special case, otherwise we'd get a 0 appended to nothing since the integer reading logic lower doesn't work right for 0
        else
        {
            if (Item < 0)
            {
                this.buffer[this.indexOfNextCharacter++] = '-';
                // For Int64.MinValue the negation overflows, so only the minus sign is appended.
                Item = 0 - Item;
            }

            int temporaryInt64ReadingArrayNextIndex = 0;
            while (Item > 0)
            {
                Int64 remainder = Item % 10;
                char nextChar;
                switch (remainder)
                {
                    case 0:
                        nextChar = '0';
                        break;
                    case 1:
                        nextChar = '1';
                        break;
                    case 2:
                        nextChar = '2';
                        break;
                    case 3:
                        nextChar = '3';
                        break;
                    case 4:
                        nextChar = '4';
                        break;
                    case 5:
                        nextChar = '5';
                        break;
                    case 6:
                        nextChar = '6';
                        break;
                    case 7:
                        nextChar = '7';
                        break;
                    case 8:
                        nextChar = '8';
                        break;
                    case 9:
                        nextChar = '9';
                        break;
                    default:
                        nextChar = '0';
                        break;//this can't actually happen
                }
                this.temporaryInt64ReadingArray[temporaryInt64ReadingArrayNextIndex++] = nextChar;
                Item = Item / 10;
            }

            for (int i = temporaryInt64ReadingArrayNextIndex - 1; i >= 0; i--)
                this.buffer[this.indexOfNextCharacter++] = this.temporaryInt64ReadingArray[i];
        }

        return this;
    }

    /// <summary>
    /// Calls to this method will eventually get redirected to the more explicit Add with the option to specificy numebers of decimal places
    /// </summary>
    /// <param name="Item"></param>
    /// <returns></returns>
    public ZenmevelCharacterBuffer Add(float Item)
    {
        // Always formats with exactly four decimal places.
        return this.Add(Item, 4);
    }

    /// <summary>
    /// Appends the provided float with the given number of places after the decimal point (only 4 is supported).
    /// </summary>
    private ZenmevelCharacterBuffer Add(float Item, int NumberOfPlacesAfterTheDecimal)
    {
        // Any other count throws, whatever the message says about 2.
        if (NumberOfPlacesAfterTheDecimal != 4)//had to make this flexible so that it'd pass Cross-Assembler muster
        {
            throw new System.Exception("ZenmevelCharacterBuffer.Add(float,NumberOfPlacesAfterTheDecimal) called with NumberOfPlacesAfterTheDecimal != 4 or 2; if you want numbers other than 4 or 2 supported, add the support ;)");
        }

        if (Item < 0f)
        {
            this.Add('-');
            Item = 0 - Item;
        }

        // Splits the value into an integer part and four digits of fraction, for example 3.14159
        // gives 3 and 1416.
        float floor = Mathf.Floor(Item);
        int intPortion = Mathf.RoundToInt(floor);
        int decimalPortion = Mathf.RoundToInt(((Item - floor) * 10000));
        // Rounding can carry into the integer part: 2.99996 gives a fraction of 10000, which
        // becomes 3 and 0.
        if (decimalPortion >= 10000)
        {
            intPortion++;
            decimalPortion -= 10000;
        }

        this.Add(intPortion).Add('.');
        // Left-pads the fraction to four digits: 42 gets two zeros and prints as ".0042", and 0
        // gets three zeros and prints as ".0000".
        for (int placeValue = 1000; placeValue > decimalPortion && placeValue > 1; placeValue /= 10)
            this.Add('0');
        this.Add(decimalPortion);
        return this;
    }

    public ZenmevelCharacterBuffer Add(string Item)
    {
        int itemLength = Item.Length;
        // Uses >= so one slot always stays spare after the write; the same margin is used by every
        // Add.
        if (this.indexOfNextCharacter + itemLength >= this.buffer.Length)
            this.ResizeForAdditionalLength(itemLength);

        for (int i = 0; i < itemLength; i++)
            this.buffer[this.indexOfNextCharacter++] = Item[i];

        return this;
    }

    public ZenmevelCharacterBuffer Add(char Item)
    {
        if (this.indexOfNextCharacter + 1 >= this.buffer.Length)
            this.ResizeForAdditionalLength(1);

        this.buffer[this.indexOfNextCharacter++] = Item;

        return this;
    }

    public ZenmevelCharacterBuffer Add(bool Item)
    {
        // Booleans are written as '1' or '0', not as "True" or "False".
        return this.Add(Item ? '1' : '0');
    }

    /// <summary>
    /// Prepends the provided string;    be warned that this is on the slow side, I've chosen here to optimize for the normal use-case, not for this special one.
    /// </summary>
    public void Prepend(string Item)
    {
        int itemLength = Item.Length;
        // Grows first so that shifting right by itemLength stays inside the array.
        if (this.indexOfNextCharacter + itemLength >= this.buffer.Length)
            this.ResizeForAdditionalLength(itemLength);

        // Shifts from the end backwards so that no character is overwritten before it has been
        // moved.
        for (int i = this.indexOfNextCharacter - 1; i >= 0; i--)
            this.buffer[i + itemLength] = this.buffer[i];

        this.indexOfNextCharacter = this.indexOfNextCharacter + itemLength;

        for (int i = 0; i < itemLength; i++)
            this.buffer[i] = Item[i];
    }

    /// <summary>
    /// Resizes the tostring to expand it by the given amount, generally done as a preventative measure so we're not doing repeated costs as we grow it
    /// </summary>
    private void ResizeForAdditionalLength(int NeedsToAccomodateThisMuchMore)
    {
        //NOTE -- this assumes that we never are supposed to shrink

        //Double the buffer size until we get something that's large enough
        int multiplier = 1;
        while (this.indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= (this.buffer.Length << multiplier)) multiplier++;

        // The shift gives 2^multiplier times the current length, for example 512 needing 600 more
        // with 100 used becomes 1024.
        this.ResizeTo(this.buffer.Length << multiplier);
    }

    /// <summary>
    /// Copies the whole old array, so NewSize must be at least the current length; this class never
    /// shrinks.
    /// </summary>
    private void ResizeTo( int NewSize )
    {
        //If this blows, the game is in really bad shape anyway, as the amount of memory this is using is crazy.
        if (System.GC.GetTotalMemory(false) > 500 * 1024 * 1024)
            System.GC.Collect();

        char[] newBuffer = new char[NewSize];

        // Copies every slot, including unused ones beyond indexOfNextCharacter.
        for (int i = 0; i < this.buffer.Length; i++)
            newBuffer[i] = this.buffer[i];

        this.buffer = newBuffer;
    }

    /// <summary>
    /// Returns the complete string representation of this buffer, basically just copying
    /// the used part of the array into a new string
    /// </summary>
    public override string ToString()
    {
        // Only the used part becomes the string; stale characters left after Clear are never
        // included.
        return new string(this.buffer, 0, this.indexOfNextCharacter);
    }

    public void Clear()
    {
        // Keeps the array and its size, so a later reuse does not have to allocate again.
        this.indexOfNextCharacter = 0;
    }

    //just in case you want to see if you've got anything here without doing the full toString logic
    public bool GetIsEmpty()
    {
        return this.indexOfNextCharacter == 0;
    }

    /// <summary>
    /// The logic for the getters relies on this, basically, so make sure it doesn't get fudged
    /// </summary>
    /// <returns></returns>
    public int GetLength()
    {
        return this.indexOfNextCharacter;
    }


    /// <summary>
    /// This gets the actual existing buffer -- make sure you don't use it after calling things like ReleaseTemporaryBuffer
    /// </summary>
    /// <returns></returns>
    public char[] GetInternalBuffer()
    {
        // This is the live array: it is replaced on the next resize and holds stale data beyond
        // GetLength.
        return buffer;
    }

#region static temporary instance test
    public static ZenmevelCharacterBuffer AcquireTemporaryBuffer()
    {
        // A second acquire releases the buffer first and then throws, so the earlier holder loses
        // its claim and its contents are cleared.
        if (!temporaryBufferIsAvailable)
        {
            ReleaseTemporaryBuffer();
            throw new System.Exception("ZenmevelCharacterBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance.");
        }
        temporaryBufferIsAvailable = false;
        return temporaryBuffer;
    }
    public static void ReleaseTemporaryBuffer()
    {
        if (temporaryBufferIsAvailable)
            throw new System.Exception("ZenmevelCharacterBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!");
        
        temporaryBufferIsAvailable = true;
        // Clearing on release means the next acquirer always starts empty but keeps the grown
        // capacity.
        temporaryBuffer.Clear();
    }
#endregion static temporary instance test

}
