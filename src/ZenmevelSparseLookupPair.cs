/// <summary>
/// Mutable key and value holder shared by a sparse lookup's dictionary and list.
/// </summary>
public class ZenmevelSparseLookupPair<K, T>
{
    public K Key;
    public T Value;
}
