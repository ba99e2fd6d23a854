using UnityEngine;
using System.Collections.Generic;

//This is the record of things that happened for a given turn
public class TurnEventsRecord
{
    public int Turn = 0;
    public readonly List<TurnEvent> Events = new List<TurnEvent>();
    #region Instance Factory Method
    TurnEventsRecord() { }
    public static TurnEventsRecord Create()
    {
        return new TurnEventsRecord();
    }
    #endregion

    #region Serialize/Deserialize
    /// <summary>
    /// Writes the turn, the event count and then each event, with a delimiter before the count and
    /// before each event. DeserializeFrom reads the turn and count back in this order, so the two
    /// must change together.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.Add( Turn );
        Buffer.AddDelimiterAnd( Events.Count );
        for ( int i = 0; i < Events.Count; i++ )
        {
            Buffer.AddDelimiter();
            Events[i].SerializeTo( Buffer, IsForSendingOverNetwork );
        }
    }
    /// <summary>
    /// Rebuilds a record from the buffer. For old saves the record keeps only its turn number and
    /// has no events, so every aggregate below returns zero or false.
    /// </summary>
    public static TurnEventsRecord DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int deserializingWorldVersion, bool IsFromNetwork )
    {
        TurnEventsRecord toReturn = new TurnEventsRecord();
        toReturn.Turn = InputBuffer.ReadInt32();
        // Worlds saved before version 142 kept per-turn statistics inline instead of as events.
        // Every field must still be read, in this exact order, so the buffer ends up positioned at
        // whatever follows this record. The values are thrown away and Events stays empty.
        if ( deserializingWorldVersion < 142 )
        {
            //the old format, which had all the turn event records specified all right here in order,
            // also they don't even know what turn they belong to!
            InputBuffer.ReadInt32();//this was int morale, which is now obsolete
            InputBuffer.ReadInt32();//this was int damagedPlayer, which is now obsolete
            InputBuffer.ReadInt32();//this was int levelup, which is now obsolete
            InputBuffer.ReadInt32();//this was int focalTower, which is now obsolete
            InputBuffer.ReadInt32();//this was int ampTower, which is now obsolete
            InputBuffer.ReadInt32();//this was int pyramid, which is now obsolete
            InputBuffer.ReadInt32();//this was int NPCKilledByTileDebuff, which is now obsolete
            InputBuffer.ReadInt32();//this was int NPCHurtByTileDebuff, which is now obsolete
            InputBuffer.ReadInt32();//this was int NPCKilledByShelterRoll, which is now obsolete
            InputBuffer.ReadInt32();//this was int NPCHurtByShelterRoll, which is now obsolete
            InputBuffer.ReadInt32();//this was int NPCKilledByMonster, which is now obsolete
            InputBuffer.ReadInt32();//this was int NPCHurtByMonster, which is now obsolete
            InputBuffer.ReadInt32();//this was int monsterDeaths, which is now obsolete
            InputBuffer.ReadInt32();//this was int survivorsFromOutside, which is now obsolete
            InputBuffer.ReadInt32();//this was int survivorsFromCityHall, which is now obsolete
            InputBuffer.ReadInt32();//this was int maxStress, which is now obsolete
            InputBuffer.ReadInt32();//this was int totalStressCreated, which is now obsolete
            InputBuffer.ReadInt32();//this was int totalStressReduced, which is now obsolete
            InputBuffer.ReadInt32();//this was int totalStressNeutralized, which is now obsolete
            int count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                InputBuffer.ReadString();//this was a list of messages, which is obsolete
            InputBuffer.ReadString();//this was a string usageNotes, which is obsolete
            // The extra message list exists only in saves from version 133 to 141. Reading it for
            // an earlier save would take the next count from the wrong bytes.
            if ( deserializingWorldVersion >= 133 )
            {
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                    InputBuffer.ReadString();//this was a list of messages, which is obsolete
            }
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                InputBuffer.ReadString();//this was a list of messages, which is obsolete

            InputBuffer.ReadInt32();//this was int cityHallTowerCount, which is now obsolete
            InputBuffer.ReadInt32();//this was int cityHallMultiplier, which is now obsolete
            InputBuffer.ReadInt32();//this was int cityHallMoralePerPulse, which is now obsolete

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                InputBuffer.ReadString();//this was a list of messages, which is obsolete

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                InputBuffer.ReadString();//this was a list of messages, which is obsolete

            InputBuffer.ReadInt32();//this was int ExampleMonstersKilledByInfantry, which is now obsolete
            InputBuffer.ReadInt32();//this was int ExampleMonstersKilledByArtillery, which is now obsolete
            InputBuffer.ReadBool();//this was bool wasAttackedBySiegeWorm, which is now obsolete

            // Both coordinates must be consumed for each entry even though the point is discarded,
            // or every later read in the old format would be shifted.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                ZenmevelPoint.Create(InputBuffer.ReadInt32(), InputBuffer.ReadInt32());//this was a list of points, which is obsolete

            InputBuffer.ReadInt32();//this was int criticalDestroyedTiles, which is now obsolete
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                InputBuffer.ReadString();//this was a list of messages, which is obsolete

            InputBuffer.ReadInt32();//this was int MoraleGainDueToStillBeingAlive, which is now obsolete
            // PlayerDeathMoraleLoss was written only from version 136 on, and the two ruins fields
            // only from version 131 on. These gates have to match the versions that wrote them.
            if ( deserializingWorldVersion >= 136 )
                InputBuffer.ReadInt32();//this was int PlayerDeathMoraleLoss, which is now obsolete

            if ( deserializingWorldVersion >= 131 )
            {
                InputBuffer.ReadInt32();//this was int ScrapGeneratedByRuins, which is now obsolete
                InputBuffer.ReadInt32();//this was int FoodGeneratedByRuins, which is now obsolete
            }

            InputBuffer.ReadInt32();//this was int CalculatedCityHallFoodVarianceTarget, which is now obsolete
        }
        else
        {
            // Current format is the count followed by that many events, each parsed by TurnEvent
            // with the same world version.
            int count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                toReturn.Events.Add( TurnEvent.DeserializeFrom( InputBuffer, deserializingWorldVersion, IsFromNetwork ) );
        }

        return toReturn;
    }
    #endregion

    #region Query Methods
    //true for any turn in which food was insufficient to run things, as it reduces morale
    public bool WasMoraleDeductedDueToFoodShortage
    {
        get
        {
            return GetFirstEventOfType( TurnEventType.NPCDidNotHaveEnoughFood ) != null;
        }
    }
    //shows false during teh turn where you make up a shortage using stockpile, true otherwise
    public bool ConsumedMoreFoodThanProduced
    {
        get
        {
            //for ongoing full accumulation
            if ( this.TotalDeltaFood < 0 )
                return true;

            return false;
        }
    }
    #endregion

    #region Query Helpers
    /// <summary>
    /// Linear scan that returns the first match in insertion order, or null when no event has the
    /// type.
    /// </summary>
    TurnEvent GetFirstEventOfType( TurnEventType EventType )
    {
        for ( int i = 0; i < Events.Count; i++ )
        {
            TurnEvent ev = Events[i];
            if ( ev.Type != EventType ) continue;
            return ev;
        }
        return null;
    }
    #endregion

    #region Adders
    public void AddEvent( TurnEvent Event )
    {
        this.Events.Add( Event );
    }
    #endregion

    #region Aggregators To The Rest Of Game
    /// <summary>
    /// Net food change is gains minus food eaten and food lost to storage limits. For example,
    /// scavenging 30 and producing 20 against eating 45 and losing 10 to storage gives 50 - 55 =
    /// -5. Scrap-only scavenging adds nothing here.
    /// </summary>
    public int TotalDeltaFood
    {
        get
        {
            int toReturn = 0;
            int burnedFood = 0;

            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.FoodAndScrapScavengedByNPC: toReturn += ev.Int1; break;
                    case TurnEventType.JustFoodScavengedByNPC: toReturn += ev.Int1; break;
                    case TurnEventType.FoodEatenByNPC: burnedFood += ev.Int1; break;
                    case TurnEventType.FoodCouldNotKeepDueToLackOfStorage: burnedFood += ev.Int1; break;
                    case TurnEventType.FoodProducedByNPC: toReturn += ev.Int1; break;
                    case TurnEventType.JustScrapScavengedByNPC: break;
                }
            }

            return toReturn - burnedFood;
        }
    }

    /// <summary>
    /// Sums Int1 of every shortage event. The same events also count toward the morale loss in
    /// TotalDeltaMorale.
    /// </summary>
    public int TotalFoodShortage
    {
        get
        {
            int toReturn = 0;

            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.NPCDidNotHaveEnoughFood: toReturn += ev.Int1; break;
                }
            }

            return toReturn;
        }
    }

    /// <summary>
    /// This counts food lost to storage limits as consumed alongside food eaten, matching the
    /// burned amount in TotalDeltaFood.
    /// </summary>
    public int TotalFoodConsumed
    {
        get
        {
            int toReturn = 0;

            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.FoodEatenByNPC: toReturn += ev.Int1; break;
                    case TurnEventType.FoodCouldNotKeepDueToLackOfStorage: toReturn += ev.Int1; break;
                }
            }

            return toReturn;
        }
    }

    /// <summary>
    /// For combined scavenging the scrap amount is read from Int2, while every other case uses
    /// Int1. Scrap that could not be stored is subtracted.
    /// </summary>
    public int TotalDeltaScrap
    {
        get
        {
            int toReturn = 0;

            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.FoodAndScrapScavengedByNPC: toReturn += ev.Int2; break;
                    case TurnEventType.JustScrapScavengedByNPC: toReturn += ev.Int1; break;
                    case TurnEventType.ScrapProducedByNPC: toReturn += ev.Int1; break;
                    case TurnEventType.ScrapCouldNotKeepDueToLackOfStorage: toReturn -= ev.Int1; break;
                    case TurnEventType.NPCSpentScrapConvertingTile: toReturn -= ev.Int1; break;
                }
            }

            return toReturn;
        }
    }

    /// <summary>
    /// Each event's Int1 goes either to the gains or to the losses, and the result is gains minus
    /// losses. Event types not listed here leave morale unchanged.
    /// </summary>
    public int TotalDeltaMorale
    {
        get
        {
            int plus = 0;
            int minus = 0;

            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.MonsterSlainByNPC: plus += ev.Int1; break;
                    case TurnEventType.MoraleGainDueToStillBeingAlive: plus += ev.Int1; break;
                    case TurnEventType.NPCDidNotHaveEnoughFood: minus += ev.Int1; break;
                    case TurnEventType.NPCKilledByMonster: minus += ev.Int1; break;
                    case TurnEventType.NPCKilledByOverlord: minus += ev.Int1; break;
                    case TurnEventType.NPCKilledByShelterRoll: minus += ev.Int1; break;
                    case TurnEventType.NPCKilledByTileDebuff: minus += ev.Int1; break;
                    case TurnEventType.NPCRescuedSurvivor: plus += ev.Int1; break;
                    case TurnEventType.CityHallGeneratedSurvivor: plus += ev.Int1; break;
                    case TurnEventType.OverlordEmergedFromLair: minus += ev.Int1; break;
                    case TurnEventType.TileDestroyedByNPCWithMoraleGain: plus += ev.Int1; break;
                    case TurnEventType.TileDestroyedByMonsterWithMoraleLoss: minus += ev.Int1; break;
                    case TurnEventType.TileDestroyedByOverlordWithMoraleLoss: minus += ev.Int1; break;
                    case TurnEventType.NPCConvertedTileWithMoraleGain: plus += ev.Int1; break;
                    case TurnEventType.NPCUsedFocalTower: plus += ev.Int1; break;
                    case TurnEventType.NPCUsedPyramid: plus += ev.Int1; break;
                    case TurnEventType.NPCUsedAmpTower: plus += ev.Int1; break;
                    case TurnEventType.PlayerDeathMoraleLoss: minus += ev.Int1; break;
                    case TurnEventType.LevelUpMoraleGain: plus += ev.Int1; break;
                    case TurnEventType.NPCKilledByPostOblivionCrystalPlayerDeath: minus += ev.Int1; break;
                }
            }

            return plus - minus;
        }
    }

    /// <summary>
    /// Counts one per death event and ignores Int1. Hurt events are never counted.
    /// </summary>
    public int TotalCasualties
    {
        get
        {
            int toReturn = 0;

            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.NPCKilledByTileDebuff: toReturn++; break;
                    case TurnEventType.NPCKilledByShelterRoll: toReturn++; break;
                    case TurnEventType.NPCHurtByShelterRoll: break;
                    case TurnEventType.NPCKilledByMonster: toReturn++; break;
                    case TurnEventType.NPCKilledByOverlord: toReturn++; break;
                    case TurnEventType.NPCKilledByPostOblivionCrystalPlayerDeath: toReturn++; break;
                }
            }

            return toReturn;
        }
    }

    /// <summary>
    /// Rescued and city-hall survivors each add one regardless of Int1, and deaths come from
    /// TotalCasualties. For example, 3 arrivals with 5 deaths gives -2.
    /// </summary>
    public int TotalDeltaPopulation
    {
        get
        {
            int toReturn = 0;

            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.NPCRescuedSurvivor: toReturn++; break;
                    case TurnEventType.CityHallGeneratedSurvivor: toReturn++; break;
                }
            }

            return toReturn - this.TotalCasualties;
        }
    }

    /// <summary>
    /// Returns on the first hurt event. Deaths alone never make this true.
    /// </summary>
    public bool ResistanceTookDamage
    {
        get
        {
            for ( int i = 0; i < this.Events.Count; i++ )
            {
                TurnEvent ev = this.Events[i];
                switch ( ev.Type )
                {
                    case TurnEventType.NPCHurtByTileDebuff: return true;
                    case TurnEventType.NPCHurtByMonster: return true;
                    case TurnEventType.NPCHurtByShelterRoll: return true;
                }
            }
            return false;
        }
    }
    #endregion

    #region Overview Data Helpers
    public Color GetColorForFoodValue()
    {
        // This reads the live world stockpile rather than a value stored with this record, so the
        // colour for a past turn reflects the current stockpile.
        return Helper_GetColorForDelta( this.TotalDeltaFood, World.Instance.StockpiledFood );
    }

    /// <summary>
    /// Order matters here. The ±100 limits win first, and zero is handled before the division,
    /// which would otherwise throw. For example, a stockpile of 500 with a delta of -40 divides to
    /// 12, which is at least 10 turns away, so the result is yellow. A stockpile of 200 with the
    /// same delta divides to 5, so the result is red. Integer division truncates toward zero.
    /// </summary>
    static Color Helper_GetColorForDelta( int delta, int stockpile )
    {
        if ( delta <= -100 ) return ColorMath.LightRed; //can definitely get NPCs killed by roll for hz, as they're not at the base tiles, but far off
        if ( delta >= 100 ) return ColorMath.LightGreen; //>=

        if ( delta == 0 ) return ColorMath.LightYellow;

        if ( System.Math.Abs(stockpile / delta) >= 10 ) return ColorMath.LightYellow; //ten or more turns to change

        if ( delta < 0 ) return ColorMath.LightRed; //any losses discourage

        return ColorMath.LightGreen;//positives encourage
    }

    public Color GetColorForScrapValue()
    {
        return Helper_GetColorForDelta( this.TotalDeltaScrap, World.Instance.StockpiledScrap );
    }

    public Color GetColorForMoraleValue()
    {
        int delta = this.TotalDeltaMorale;
        // Changes of -2 through 2 show as neutral yellow.
        if ( System.Math.Abs(delta) < 3 ) return ColorMath.LightYellow;
        if ( delta < 0 ) return ColorMath.LightRed;
        return ColorMath.LightGreen;//positives encourage
    }

    public Color GetColorForPopulationValue()
    {
        int delta = this.TotalDeltaPopulation;
        // Only an exact zero is yellow. Any gain or loss of people is coloured.
        if ( System.Math.Abs(delta) < 1 ) return ColorMath.LightYellow;
        if ( delta < 0 ) return ColorMath.LightRed;
        return ColorMath.LightGreen;//positives encourage
    }
    #endregion
}
