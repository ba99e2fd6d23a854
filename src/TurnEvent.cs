/*
 * Records one turn event as a type plus generic integer, string, enum and coordinate slots, writes
 * it to and reads it from a delimited serialization buffer, and turns it into localized text.
 * SerializeTo and DeserializeFrom must keep the same order of twelve values; adding or moving a
 * field in one without the other misreads every later value.
 */
using System;

public class TurnEvent {
    public TurnEventType Type;
    public int Int1;
    public int Int2;
    public WorldMapTileType TileType;
    public WorldMapMonsterType MonsterType;
    public OverlordSpellType DebuffType;
    public string String1;
    public string String2;
    /// <summary>
    /// Both coordinates default to the zero point, so unset ones still serialize.
    /// </summary>
    public ZenmevelPoint TileCoordinates1 = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint TileCoordinates2 = ZenmevelPoint.ZeroZeroPoint;

    private TurnEvent() {
    }
    /// <summary>
    /// The only way to construct an event outside the class; the other fields keep their defaults
    /// until the caller sets them.
    /// </summary>
    public static TurnEvent Create(TurnEventType Type) {
        TurnEvent toReturn = new TurnEvent();
        toReturn.Type = Type;
        return toReturn;
    }

    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        // The first value has no delimiter; each later one is preceded by one.
        Buffer.Add((int)Type);
        Buffer.AddDelimiterAnd(Int1);
        Buffer.AddDelimiterAnd(Int2);
        Buffer.AddDelimiterAnd((int)TileType);
        Buffer.AddDelimiterAnd((int)MonsterType);
        Buffer.AddDelimiterAnd((int)DebuffType);
        Buffer.AddDelimiterAnd(String1);
        Buffer.AddDelimiterAnd(String2);
        Buffer.AddDelimiterAnd(TileCoordinates1.X);
        Buffer.AddDelimiterAnd(TileCoordinates1.Y);
        Buffer.AddDelimiterAnd(TileCoordinates2.X);
        Buffer.AddDelimiterAnd(TileCoordinates2.Y);
    }

    public static TurnEvent DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int deserializingWorldVersion, bool IsFromNetwork)
    {
        TurnEvent toReturn = new TurnEvent();
        toReturn.Type = (TurnEventType)InputBuffer.ReadInt32();
        toReturn.Int1 = InputBuffer.ReadInt32();
        toReturn.Int2 = InputBuffer.ReadInt32();
        toReturn.TileType = (WorldMapTileType)InputBuffer.ReadInt32();
        toReturn.MonsterType = (WorldMapMonsterType)InputBuffer.ReadInt32();
        toReturn.DebuffType = (OverlordSpellType)InputBuffer.ReadInt32();
        toReturn.String1 = InputBuffer.ReadString();
        toReturn.String2 = InputBuffer.ReadString();
        toReturn.TileCoordinates1.X = InputBuffer.ReadInt32();
        toReturn.TileCoordinates1.Y = InputBuffer.ReadInt32();
        toReturn.TileCoordinates2.X = InputBuffer.ReadInt32();
        toReturn.TileCoordinates2.Y = InputBuffer.ReadInt32();

        return toReturn;
    }

    public String GetTextualDescription()
    {
        // Names are looked up only for values inside the checked ranges; zero or out-of-range
        // values give an empty name.
        String tileTypeName = "";
        if (this.TileType > 0 && (int)this.TileType < 155)
            tileTypeName = WorldMapTileTypeData.Lookup[(int)this.TileType].Name;

        string monsterTypeName = "";
        if (MonsterType > 0 && (int)MonsterType < 6)
            monsterTypeName = WorldMapMonsterTypeData.Lookup[(int)MonsterType].Name;

        string debuffTypeName = "";
        if (DebuffType > 0 && (int)DebuffType < 11)
            debuffTypeName = OverlordSpellTypeData.Lookup[(int)DebuffType].RegionDebuffName;

        // The localized template picks what it needs: {0} Int1, {1} Int2, {2} always 0, {3}
        // String2, {4} String1, {5} and {6} the coordinates, {7} the tile, {8} the monster and {9}
        // the debuff name.
        return string.Format(Language.Current.GetValue("TurnEventDescription_" + Type), Int1, Int2, 0, String2, String1, TileCoordinates1.ToString(), TileCoordinates2.ToString(),
                    tileTypeName, monsterTypeName, debuffTypeName);
    }
}
