/// <summary>
/// An environmental threat placed on the world map; chunks within its range get attacked by it.
/// </summary>
public class MacrogameEnvironmentalThreat
{
    public int MacrogameEnvironmentalThreatID;
    public MacrogameEnvironmentalThreatTypeData TypeData;
    public ZenmevelPoint WorldMapCoordinates;

    /// <summary>
    /// Private, so instances come only from CreateBrandNew or DeserializeFrom.
    /// </summary>
    private MacrogameEnvironmentalThreat() { }

    public static MacrogameEnvironmentalThreat CreateBrandNew( MacrogameEnvironmentalThreatType Type )
    {
        MacrogameEnvironmentalThreat toReturn = new MacrogameEnvironmentalThreat();
        // Takes a fresh ID from World.Instance, which must exist at this point.
        toReturn.MacrogameEnvironmentalThreatID = World.Instance.GetNextMacrogameEnvironmentalThreatPrimaryKeyID();
        toReturn.TypeData = MacrogameEnvironmentalThreatTypeData.Lookup[(int)Type];
        // Starts at world-map 0,0, because CreateBrandNew does not place the threat.
        toReturn.WorldMapCoordinates = ZenmevelPoint.Create( 0, 0 );
        return toReturn;
    }

    /// <summary>
    /// The caller has already written the delimiter before this.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        // Writes type, ID, X and Y in the order that DeserializeFrom reads them back. Changing one
        // side without the other breaks reading.
        Buffer.Add( (int)this.TypeData.Type ).AddDelimiterAnd( this.MacrogameEnvironmentalThreatID )
            .AddDelimiterAnd( this.WorldMapCoordinates.X ).AddDelimiterAnd( this.WorldMapCoordinates.Y );
    }

    public static MacrogameEnvironmentalThreat DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int DeserializationVersion )
    {
        MacrogameEnvironmentalThreat toReturn = new MacrogameEnvironmentalThreat();
        // The stored type indexes Lookup directly, so Initialize must have filled it. A number
        // outside the array throws.
        toReturn.TypeData = MacrogameEnvironmentalThreatTypeData.Lookup[InputBuffer.ReadInt32()];
        toReturn.MacrogameEnvironmentalThreatID = InputBuffer.ReadInt32();
        int x = InputBuffer.ReadInt32();
        int y = InputBuffer.ReadInt32();
        toReturn.WorldMapCoordinates = ZenmevelPoint.Create( x, y );
        return toReturn;
    }
}
