/*
 * Represents one rolled piece of equipment: a sturdiness bonus, an attribute, a separate wearable
 * type for male and for female wearers, and a function. CreateBrandNewFromRandomSeed rolls these
 * from a seed using the static tables of the data classes, and DeserializeFrom rebuilds a piece
 * from the five integers SerializeTo writes. Both paths derive the two prototype conditions from
 * the function's condition types, scaled by the attribute's effectiveness percent. GetName then
 * turns the piece into display text.
 */
using System;

public class EquipmentPiece
{
    public int Sturdiness;
    public float CurrentDamageAccumulated = 0f;
    public EquipmentAttributeType Attribute;
    public EquipmentType TypeForMale;
    public EquipmentType TypeForFemale;
    public EquipmentFunctionType Function;
    
    //dynamically extrapolated based on type.  When analyzing whether this is the benefit to take
    //it is best to use these values rather than the EquipmentFunctionTypeData ones, because they factor in the effectiveness multiplier this item has
    public OngoingCondition PrototypeCondition1;
    public OngoingCondition PrototypeCondition2;

    /// <summary>
    /// Private so pieces come only from the random creator or the deserializer, both of which set
    /// the prototype conditions.
    /// </summary>
    private EquipmentPiece()
    {
    }

    public static EquipmentPiece CreateBrandNewFromRandomSeed(int RandomSeed)
    {
        EquipmentPiece result = new EquipmentPiece();
        // Reseeding the shared generator makes the piece depend only on the seed and the tables.
        // The draws below must keep this order, or a given seed yields a different piece.
        RandomForCreatingNew.ReinitializeWithSeed( RandomSeed );
        int plusNumberRoll = RandomForCreatingNew.NextWithInclusiveUpperBound(0, 5);
        int sturdiness;
        // A roll below 5 is used as is. A roll of 5 starts at 4 and adds one per true coin flip,
        // capped at 10. For example, rolls of 5, true, true, false give 6, so Sturdiness becomes
        // 11, and a roll of 2 gives 7.
        if (plusNumberRoll < 5)
            sturdiness = plusNumberRoll;
        else
        {
            sturdiness = 4;
            while (RandomForCreatingNew.NextBool())
            {
                ++sturdiness;
                if (sturdiness >= 10)
                    break;
            }
        }
        result.Sturdiness = sturdiness + 5;
        // A lower bound of 1 keeps slot 0 out of the draw; for functions that slot holds the None
        // entry.
        EquipmentAttributeTypeData attrType = EquipmentAttributeTypeData.Lookup[RandomForCreatingNew.Next(1, EquipmentAttributeTypeData.Lookup.Length)];
        result.Attribute = attrType.Type;
        // The gender lists are filled by EquipmentTypeData.Initialize in enum order, so adding a
        // wearable type can change which type a seed picks.
        result.TypeForMale = EquipmentTypeData.ListOfCanBeWornByMale[RandomForCreatingNew.Next(0, EquipmentTypeData.ListOfCanBeWornByMale.Count)].Type;
        result.TypeForFemale = EquipmentTypeData.ListOfCanBeWornByFemale[RandomForCreatingNew.Next(0, EquipmentTypeData.ListOfCanBeWornByFemale.Count)].Type;
        EquipmentFunctionTypeData functionType = EquipmentFunctionTypeData.Lookup[RandomForCreatingNew.Next(1, EquipmentFunctionTypeData.Lookup.Length)];
        result.Function = functionType.Type;
        result.PrototypeCondition1 = OngoingCondition.Create(functionType.OngoingConditionType1);
        // Each prototype carries the attribute's effectiveness percent, so its description and
        // value reflect this piece's strength rather than the base condition's.
        result.PrototypeCondition1.PrototypeMultiplierFromEquipmentAttribute = attrType.EffectivenessPercent;
        result.PrototypeCondition2 = OngoingCondition.Create(functionType.OngoingConditionType2);
        result.PrototypeCondition2.PrototypeMultiplierFromEquipmentAttribute = attrType.EffectivenessPercent;        
        return result;
    }
    /// <summary>
    /// Writes five integers in the fixed order DeserializeFrom reads them back. The prototype
    /// conditions are rebuilt on load, and CurrentDamageAccumulated is not written.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        Buffer.Add(this.Sturdiness);
        Buffer.AddDelimiterAnd((int)this.Attribute);
        Buffer.AddDelimiterAnd((int)this.TypeForMale);
        Buffer.AddDelimiterAnd((int)this.TypeForFemale);
        Buffer.AddDelimiterAnd((int)this.Function);
    }

    public static EquipmentPiece DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int deserializingWorldVersion, bool IsFromNetwork)
    {
        EquipmentPiece result = new EquipmentPiece();
        result.Sturdiness = InputBuffer.ReadInt32();
        // Stored indices out of range fall back to 0 rather than failing, while Sturdiness is
        // taken exactly as stored.
        result.Attribute = (EquipmentAttributeType)ReadIndexWithin(InputBuffer, EquipmentAttributeTypeData.Lookup.Length);
        result.TypeForMale = (EquipmentType)ReadIndexWithin(InputBuffer, (int)EquipmentType.Length);
        result.TypeForFemale = (EquipmentType)ReadIndexWithin(InputBuffer, (int)EquipmentType.Length);
        result.Function = (EquipmentFunctionType)ReadIndexWithin(InputBuffer, (int)EquipmentFunctionType.Length);
        EquipmentFunctionTypeData functionType = EquipmentFunctionTypeData.Lookup[(int)result.Function];
        EquipmentAttributeTypeData attrType = EquipmentAttributeTypeData.Lookup[(int)result.Attribute];

        result.PrototypeCondition1 = OngoingCondition.Create(functionType.OngoingConditionType1);
        result.PrototypeCondition1.PrototypeMultiplierFromEquipmentAttribute = attrType.EffectivenessPercent;
        result.PrototypeCondition2 = OngoingCondition.Create(functionType.OngoingConditionType2);
        result.PrototypeCondition2.PrototypeMultiplierFromEquipmentAttribute = attrType.EffectivenessPercent;
        return result;
    }
    /// <summary>
    /// Returns the stored integer when it lies in [0, Length) and 0 otherwise, so a stored 999
    /// against a length of 40 yields 0.
    /// </summary>
    private static int ReadIndexWithin(ZenmevelDeserializationBuffer InputBuffer, int Length)
    {
        int value = InputBuffer.ReadInt32();
        if (value < 0 || value >= Length)
            return 0;
        return value;
    }
    /// <summary>
    /// Shared by every creation call and reseeded at the start of each, so its starting seed of 1
    /// does not affect results.
    /// </summary>
    private static readonly MersenneTwister RandomForCreatingNew = new MersenneTwister(1);


    #region GetName
    private static readonly ZenmevelCharacterDoubleBuffer tempBuffer = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// Builds text such as "+7 ", then the attribute name, the type name for the chosen wearer and
    /// the function name, then a newline, the benefit label, and the description of both prototype
    /// conditions at their scaled strength.
    /// </summary>
    public string GetName(bool IsForMale)
    {
        // The buffer is static and shared, so it is reset before use and read out with a reset at
        // the end.
        tempBuffer.EnsureResetForNextUpdate();

        tempBuffer.Add("+");
        tempBuffer.Add(this.Sturdiness);
        tempBuffer.Add(" ");

        //if we get to here, we already know we have an attribute and a function
        tempBuffer.Add(EquipmentAttributeTypeData.Lookup[(int)this.Attribute].Name);
        tempBuffer.Add(" ");
        if (IsForMale)
            tempBuffer.Add(EquipmentTypeData.Lookup[(int)this.TypeForMale].Name);
        else
            tempBuffer.Add(EquipmentTypeData.Lookup[(int)this.TypeForFemale].Name);

        tempBuffer.Add(" ");
        tempBuffer.Add(EquipmentFunctionTypeData.Lookup[(int)this.Function].Name);
        tempBuffer.Add("\n");
        tempBuffer.Add(Language.Current.GetValue("EquipmentBenefit"));

        this.PrototypeCondition1.TypeData.EnchantOnly_WriteDescriptionToBuffer(tempBuffer, null, null, this.PrototypeCondition1.PrototypeMultiplierFromEquipmentAttribute);
        this.PrototypeCondition2.TypeData.EnchantOnly_WriteDescriptionToBuffer(tempBuffer, null, null, this.PrototypeCondition2.PrototypeMultiplierFromEquipmentAttribute);

        return tempBuffer.GetStringAndResetForNextUpdate();
    }
    #endregion
}
