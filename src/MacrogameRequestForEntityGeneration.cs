/// <summary>
/// Holds the kind of entity generation being requested and the game version the request was made
/// in, and moves both through the Zenmevel buffers; SerializeTo writes Type then the version, and
/// DeserializeFrom reads two Int32 values back in that same order.
/// </summary>
public class MacrogameRequestForEntityGeneration
{
  public MacrogameRequestForEntityGenerationType Type;
  public int GameVersionRequestWasCreatedIn;

  /// <summary>
  /// Private, so instances come only from Create or DeserializeFrom.
  /// </summary>
  private MacrogameRequestForEntityGeneration() { }
  public static MacrogameRequestForEntityGeneration Create()
  {
    // Every request made here is stamped with Game.GameVersion, whatever its Type.
    return new MacrogameRequestForEntityGeneration() { GameVersionRequestWasCreatedIn = Game.GameVersion };
  }

  public void SerializeTo(ZenmevelSerializationBuffer Buffer)
  {
    Buffer.Add((int)Type);
    Buffer.AddDelimiterAnd(GameVersionRequestWasCreatedIn);
  }

  public static MacrogameRequestForEntityGeneration DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion)
  {
    return new MacrogameRequestForEntityGeneration()
    {
      Type = (MacrogameRequestForEntityGenerationType)InputBuffer.ReadInt32(),
      GameVersionRequestWasCreatedIn = InputBuffer.ReadInt32()
    };
  }
}
