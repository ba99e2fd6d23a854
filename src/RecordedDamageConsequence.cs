/// <summary>
/// What an ability did to its target's health, kept in an AbilityUseResult and sent with it so
/// that playback shows the same numbers.
/// </summary>
public struct RecordedDamageConsequence
{
    public float DamageOrHealingDoneToTarget;
    public bool TargetHadLessThanOrEqualToZeroHealthAfterChange;
    public bool TargetHadMaxHealthAfterChange;
    public bool ReflectedNonZeroDamage;
    public bool WasCriticalHit;
    public bool WasDamageBlockedByRecentlyHitInvincibility;
    public bool DidDamageCauseRecentlyHitInvincibility;

    /// <summary>
    /// The caller has already written the delimiter before this.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( this.DamageOrHealingDoneToTarget )
            .AddDelimiterAnd( this.TargetHadLessThanOrEqualToZeroHealthAfterChange )
            .AddDelimiterAnd( this.TargetHadMaxHealthAfterChange )
            .AddDelimiterAnd( this.ReflectedNonZeroDamage )
            .AddDelimiterAnd( this.WasCriticalHit )
            .AddDelimiterAnd( this.WasDamageBlockedByRecentlyHitInvincibility )
            .AddDelimiterAnd( this.DidDamageCauseRecentlyHitInvincibility );
    }

    public static RecordedDamageConsequence DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        RecordedDamageConsequence toReturn = new RecordedDamageConsequence();
        toReturn.DamageOrHealingDoneToTarget = InputBuffer.ReadFloat();
        toReturn.TargetHadLessThanOrEqualToZeroHealthAfterChange = InputBuffer.ReadBool();
        toReturn.TargetHadMaxHealthAfterChange = InputBuffer.ReadBool();
        toReturn.ReflectedNonZeroDamage = InputBuffer.ReadBool();
        toReturn.WasCriticalHit = InputBuffer.ReadBool();
        toReturn.WasDamageBlockedByRecentlyHitInvincibility = InputBuffer.ReadBool();
        toReturn.DidDamageCauseRecentlyHitInvincibility = InputBuffer.ReadBool();
        return toReturn;
    }
}
