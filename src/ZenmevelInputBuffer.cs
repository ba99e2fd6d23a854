/*
 * Parses numbers and 0/1 booleans one after another from a single string, keeping a cursor that
 * each read moves past the value and one following delimiter character, so consecutive reads walk
 * fields such as "12,-3,4.5". Int and float parsing build the value from decimal digits by hand,
 * with an optional leading minus. The Try variants either throw FormatException or report failure
 * through WasSuccessful. One shared static instance can be borrowed and must be handed back
 * through the acquire/release pair before anyone else borrows it.
 */
using System;

/// <summary>
/// Reads data from writing, with a model akin to a combo of a queue and a read buffer
/// </summary>
public class ZenmevelInputBuffer
{
    private string buffer;
    /// <summary>
    /// Index of the next unread character; reads advance it and ClearAndSwitchTo resets it to 0.
    /// </summary>
    private int nextDataIndex;
    
    //class constraints
    private ZenmevelInputBuffer(string Input)
    {
        buffer = Input;
        nextDataIndex = 0;
    }

    public static ZenmevelInputBuffer Create(string Input)
    {
        return new ZenmevelInputBuffer(Input);
    }

    public void ClearAndSwitchTo(string Input)
    {
        buffer = Input;
        nextDataIndex = 0;
    }

    public int ReadInt32()
    {
        bool wasSuccessful;
        return TryReadInt32(out wasSuccessful, true);
    }

    public int TryReadInt32(out bool WasSuccessful, bool ThrowExceptionOnFailure)
    {
        // Fails when the cursor is already at or past the end, for example after the last field
        // was consumed.
        if (!(buffer.Length > nextDataIndex))
        {
            if (ThrowExceptionOnFailure)
                throw new System.FormatException("TryReadInt32: Data.Length <= DataStringIndex");
            WasSuccessful = false;
            return 0;
        }

        int currentTotal = 0;
        bool foundADigit = false;
        bool hadNegativeSignFirst = false;

        //first check for negative sign on front, as always we do this on any numeric type
        if (buffer[nextDataIndex] == '-')
        {
            hadNegativeSignFirst = true;
            // The minus sign stays consumed even if no digits follow, in which case the read still
            // fails.
            nextDataIndex++;
        }

        for (; nextDataIndex < buffer.Length; nextDataIndex++)
        {

            char data = buffer[nextDataIndex];

            // Any character outside '0'..'9' ends the number, and the cursor moves past it here
            // because break skips the loop's own increment, so a comma separator is consumed.
            // Example: "42,7" yields 42 and leaves the cursor on '7'.
            if (data < 48 || data > 57)
            {
                //found the end or something weird in the middle
                nextDataIndex++;                
                break;
            }
            int dataValue = data - 48;
            currentTotal *= 10;
            currentTotal += dataValue;
            foundADigit = true;
        }

        if (!foundADigit)
        {
            if (ThrowExceptionOnFailure)
                throw new System.FormatException("TryReadInt32: No Valid Integer Found");
            WasSuccessful = false;
            return 0;
        }

        if (hadNegativeSignFirst)
            currentTotal = -currentTotal;

        WasSuccessful = true;
        return currentTotal;
    }

    public float ReadFloat()
    {
        bool wasSuccessful;
        return TryReadFloat(out wasSuccessful, true);
    }

    //to be elegant, this behaves much like int, except that if there is a ., we start counting that as the destination to then divide by a factor of 10
    public float TryReadFloat(out bool WasSuccessful, bool ThrowExceptionOnFailure)
    {
        if (!(buffer.Length > nextDataIndex))
        {

            if (ThrowExceptionOnFailure)
                throw new System.FormatException("TryReadFloat: Data.Length <= DataStringIndex");
            WasSuccessful = false;
            return 0f;
        }

        double currentTotal = 0;
        bool foundADigit = false;
        bool hadNegativeSignFirst = false;

        //first check for negative sign on front, as always we do this on any numeric type
        if (buffer[nextDataIndex] == '-')
        {
            hadNegativeSignFirst = true;
            nextDataIndex++;
        }

        // All digits are accumulated as one whole number, and each digit after the point
        // multiplies the denominator by 10, so "-3.25" becomes 325 / 100, negated to -3.25.
        int postDecimalPlaceCount = -1; //-1 means haven't found the decimal yet
        double postDecimalDenominator = 1;
        while (nextDataIndex < buffer.Length)
        {
            char data = buffer[nextDataIndex];
            if (data == '.')
            {
                //found the break between the whole-number part and the decimal part
                if (postDecimalPlaceCount != -1)
                {
                    if (ThrowExceptionOnFailure)
                        throw new System.FormatException("TryReadFloat: Multiple Decimals from \n" + buffer);
                    WasSuccessful = false;
                    return 0f;
                }
                else if (!foundADigit)
                {
                    if (ThrowExceptionOnFailure)
                        throw new System.FormatException("TryReadFloat: Number Started With A Decimal \n" + buffer);
                    WasSuccessful = false;
                    return 0f;
                }
                else
                    postDecimalPlaceCount = 0;
            }
            else if (data < 48 || data > 57)
            {
                //found the end or something weird in the middle
                nextDataIndex++;
                break;
            }
            else
            {
                int dataValue = data - 48;
                currentTotal *= 10;
                currentTotal += dataValue;
                foundADigit = true;
                if (postDecimalPlaceCount >= 0)
                    postDecimalDenominator *= 10;
                if (postDecimalPlaceCount != -1)
                    postDecimalPlaceCount++;
            }

            //do this at the end
            nextDataIndex++;
        }

        // A count still at 0 means a point was seen but no digit followed it, as in "7.".
        if (postDecimalPlaceCount == 0)
        {
            if (ThrowExceptionOnFailure)
                throw new System.FormatException("TryReadFloat: Number Ended With A Decimal \n" + buffer);
            WasSuccessful = false;
            return 0f;
        }
            
        if (!foundADigit)
        {
            if (ThrowExceptionOnFailure)
                throw new System.FormatException("TryReadInt32: No Valid Integer Found \n" + buffer.Insert(nextDataIndex, "~*~"));
            WasSuccessful = false;
            return 0f;
        }

        if (hadNegativeSignFirst)
            currentTotal = -currentTotal;

        float toReturn = (float)currentTotal;
        // The denominator stays 1 when there are no fractional digits, so "7" returns 7 without
        // dividing.
        if (postDecimalDenominator > 1)
        {
            toReturn = (float)(currentTotal / postDecimalDenominator);
        }

        WasSuccessful = true;
        return toReturn;
    }

    public bool ReadBool()
    {
        // ReadInt32 throws on malformed input first; only exactly 0 or 1 map to a bool.
        int result = ReadInt32();
        switch (result)
        {
            case 0: return false;
            case 1: return true;
            default: throw new System.FormatException("ReadBool: Can Only Accept 0 or 1, found:" + result + " in:\n" + buffer);
        }
    }

    public string Deprecated_GetInternalBuffer()
    {
        return buffer;
    }

    public string GetRemainingContentsAsSeparateString()
    {
        // Returns everything from the cursor onward without moving the cursor.
        return buffer.Substring(nextDataIndex);
    }

    /// <summary>
    /// One process-wide instance shared by all callers; the flag below records whether it is
    /// currently lent out.
    /// </summary>
    private static readonly ZenmevelInputBuffer temporaryBuffer = ZenmevelInputBuffer.Create(null);
    private static bool temporaryBufferIsAvailable = true;

    public static ZenmevelInputBuffer AcquireTemporaryBuffer()
    {
        // Borrowing again before a release throws, so two callers cannot interleave reads on the
        // shared cursor.
        if (!temporaryBufferIsAvailable)
            throw new Exception("ZenmevelInputBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance.");

        temporaryBufferIsAvailable = false;
        return temporaryBuffer;
    }

    public static void ReleaseTemporaryBuffer()
    {
        if (temporaryBufferIsAvailable)
            throw new Exception("ZenmevelInputBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!");

        temporaryBufferIsAvailable = true;
        // Drops the borrowed string and resets the cursor to 0 so the next borrower finds no
        // leftover text.
        temporaryBuffer.ClearAndSwitchTo(null);
    }
}
