/// <summary>
/// Fixed-size ring buffer of reusable items; one slot always stays empty so a full buffer can be
/// told apart from an empty one.
/// </summary>
public class PoolList<ItemType> where ItemType : class
{
    private ItemType[] internalArray;
    private int maximumValidIndex;
    private int indexOfFirstValidItem;
    private int indexToPutNextItem;

    public PoolList(int maximumSize)
    {
        // Sizes below two are raised to two, giving a usable capacity of at least one item.
        if (maximumSize < 2)
            maximumSize = 2;
        internalArray = new ItemType[maximumSize];
        maximumValidIndex = maximumSize - 1;
        indexOfFirstValidItem = 0;
        indexToPutNextItem = 0;
    }
    
    private int AddItem_firstValidItemIndexAtBeginningOfMethodCall;
    public void AddItem(ItemType item)
    {
        AddItem_firstValidItemIndexAtBeginningOfMethodCall = indexOfFirstValidItem;
        // Full when the write slot sits just behind the read slot, or at the last index while
        // reading from zero; capacity is size minus one.
        if (indexToPutNextItem == AddItem_firstValidItemIndexAtBeginningOfMethodCall-1 //if we are going to loop around but the enxt one is invalid
            || (indexToPutNextItem == maximumValidIndex && AddItem_firstValidItemIndexAtBeginningOfMethodCall == 0)) //OR if we already happen to be at the end of the array and the next one is invalid
        {
            //uh oh! out of space! just stop right now, don't dispose the item, though, in case we later come back around
            return;
        }

        internalArray[indexToPutNextItem] = item;
        if (indexToPutNextItem == maximumValidIndex) //if we just put a thing in the last slot, then loop around
            indexToPutNextItem = 0;
        else //otherwise, just move it up by one and return to caller; the next item will go there
            indexToPutNextItem++;
    }

    private int GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall;
    private ItemType GetAndRemoveItem_result;
    public ItemType GetAndRemoveItem()
    {
        GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall = indexToPutNextItem;
        // Equal indices mean the buffer is empty, so null is returned.
        if (GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall == indexOfFirstValidItem)
        {
            //nothing to get
            return null;
        }

        // The slot is not cleared, so the array still references handed-out items until
        // overwritten.
        GetAndRemoveItem_result = internalArray[indexOfFirstValidItem];
        if (indexOfFirstValidItem == maximumValidIndex)
            indexOfFirstValidItem = 0;
        else
            indexOfFirstValidItem++;

        //return it; please the caller knows to return it to the pool
        return GetAndRemoveItem_result;
    }

    public int Debug_PoolItemCount
    {
        get
        {
            if (indexOfFirstValidItem == indexToPutNextItem)
                return 0;
            else if (indexOfFirstValidItem < indexToPutNextItem)
                return indexToPutNextItem - indexOfFirstValidItem;
            else
                return (maximumValidIndex + 1 - indexOfFirstValidItem) + indexToPutNextItem;
        }
    }
}
